/*
 * Signals an input or output path that ConversionSettings.Check rejects.
 */
using System;

namespace Zenranix.MxConvert
{
    class ConversionException : Exception
    {
        public ConversionException(string message) : base(message) { }
    }
}
