/*
 * Passes a callback to ProgramHelper.InitializeAndRun that converts the arguments with an
 * IConverter and returns its exit code. The constants are the two failure codes.
 */
using System;
using Zenranix.CommandLine.Shared;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxConvert
{
    static class Program
    {
        internal const int ERROR_PARSING_OPTIONS = 2;
        internal const int ERROR_CONVERT = 3;

        public static int Main(string[] args)
        {
            return ProgramHelper.InitializeAndRun<IConverter>(c => c.Convert(args));
        }
    }
}
