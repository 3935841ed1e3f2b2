/*
 * Parses arguments with Mono.Options. The only registered option is -h/--help, and every remaining
 * argument is positional: the last is the output and all earlier ones are inputs. The option set
 * is built once in the constructor, and Parse sets ShowHelp as a side effect, so callers read
 * ShowHelp only after Parse returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenranix.Modeler.Utility;
using Mono.Options;

namespace Zenranix.MxConvert
{
    [Service]
    class OptionsParser : IOptionsParser
    {
        readonly IConversionSettingsFactory conversionSettingsFactory;
        readonly OptionSet options;

        public bool ShowHelp { get; private set; }


        public OptionsParser([NotNull] IConversionSettingsFactory conversionSettingsFactory)
        {
            if (conversionSettingsFactory == null) {
                throw new ArgumentNullException(nameof(conversionSettingsFactory));
            }
            this.conversionSettingsFactory = conversionSettingsFactory;
            options = CreateOptions();
        }


        public ConversionSettings Parse([NotNull] IEnumerable<string> commandLineArguments)
        {
            try {
                List<string> unhandledArguments = options.Parse(commandLineArguments);
                // When help is requested no settings are built, even if paths were also given.
                if (ShowHelp) {
                    return null;
                }
                // At least two positionals are needed. 'a.mpk b.mpk out/' gives inputs a.mpk and
                // b.mpk and output out/, while a single path throws.
                if (unhandledArguments.Count < 2) {
                    throw new OptionException("No input or output specified.", "");
                }
                ConversionSettings conversionSettings = conversionSettingsFactory.Create();
                conversionSettings.Output = unhandledArguments.Last();
                conversionSettings.Input = unhandledArguments.TakeWhile((a, i) => i < unhandledArguments.Count - 1).ToList();
                return conversionSettings;
            }
            catch (OptionException exception) {
                // Wrapping lets Converter.ParseOptions catch one exception type and print the
                // option error from InnerException.
                throw new InvalidOperationException("Failed to parse command line options.", exception);
            }
        }


        public string GetOptionDescriptions()
        {
            StringWriter writer = new StringWriter();
            options.WriteOptionDescriptions(writer);
            return writer.ToString();
        }


        OptionSet CreateOptions()
        {
            OptionSet options = new OptionSet();
            // Mono.Options passes a non-null value when the flag is given, which sets ShowHelp to
            // true.
            options.Add("h|help", "display this help and exit", v => ShowHelp = v != null);
            return options;
        }
    }
}
