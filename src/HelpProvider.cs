/*
 * Prints usage text to the console. The usage line always comes first, followed by either a
 * one-line hint to try --help or the full description, the parser's options and the exit codes.
 */
using System;
using Zenranix.Modeler.Main;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxConvert
{
    [Service]
    class HelpProvider : IHelpProvider
    {
        public void ShowHelp(IOptionsParser optionsParser, bool shortMessage)
        {
            Console.WriteLine("Usage: mxconvert [OPTIONS] INPUT... OUTPUT");
            // Converter asks for the short form after a parse error and the long form for an
            // explicit help request.
            if (shortMessage) {
                Console.WriteLine("Try 'mxconvert --help' for more information.");
                return;
            }
            Console.WriteLine($"{Environment.NewLine}Converts the INPUT project(s) to Zenranix version {ModelerVersion.GetVersionText()} and stores the result in{Environment.NewLine}" +
                $"OUTPUT. INPUT can be a single file or directory, or a combination of multiple{Environment.NewLine}" +
                $"files and directories. When INPUT is a single file OUTPUT may also be a single{Environment.NewLine}" +
                $"file. Otherwise OUTPUT must be a directory.{Environment.NewLine}");
            Console.WriteLine(" Options:");
            // Option text comes from the parser, so the help lists exactly the options registered
            // there.
            Console.WriteLine(optionsParser.GetOptionDescriptions());
            Console.WriteLine(" Exit status:");
            Console.WriteLine("  0  if OK,");
            Console.WriteLine($"  {Program.ERROR_PARSING_OPTIONS}  if parsing the command line options failed,");
            Console.WriteLine($"  {Program.ERROR_CONVERT}  if the conversion failed.");
        }
    }
}
