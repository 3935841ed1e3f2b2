/*
 * Service that builds a fresh ConversionSettings on each call, sharing the injected file system.
 * OptionsParser can then create settings without holding an IFileSystem itself.
 */
using System;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxConvert
{
    [Service]
    class ConversionSettingsFactory : IConversionSettingsFactory
    {
        readonly IFileSystem fileSystem;
        public ConversionSettingsFactory([NotNull] IFileSystem fileSystem)
        {
            if (fileSystem == null) {
                throw new ArgumentNullException(nameof(fileSystem));
            }
            this.fileSystem = fileSystem;
        }


        public ConversionSettings Create()
        {
            return new ConversionSettings(fileSystem);
        }
    }
}
