/*
 * Contract that Program runs; it performs the conversion and returns the exit code.
 */
using System.Collections.Generic;

namespace Zenranix.MxConvert
{
    interface IConverter
    {
        int Convert(IEnumerable<string> commandLineArguments);
    }
}
