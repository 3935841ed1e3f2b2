/*
 * Turns arguments into ConversionSettings and exposes the help flag and the option text.
 */
using System.Collections.Generic;

namespace Zenranix.MxConvert
{
    public interface IOptionsParser
    {
        bool ShowHelp { get; }
        ConversionSettings Parse(IEnumerable<string> commandLineArguments);
        string GetOptionDescriptions();
    }
}
