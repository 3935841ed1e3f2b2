using Zenranix.CommandLine.Shared;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Main.FileSystems;
using Zenranix.Modeler.Plugins;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxConvert
{
    [Service]
    class FileSystemSynchronizer : IFileSystemSynchronizer
    {
        /// <summary>
        /// Runs the file-system plugins' synchronize step for the project synchronously, so it is
        /// complete before the project is checked.
        /// </summary>
        public void SynchronizeFileSystem(IProject project)
        {
            Zenranix.Modeler.Utility.Progress.Process process = new Modeler.Utility.Progress.Process("Synchronize File System");
            FileSystemPluginRegistry.Instance.AddSynchronizeStep(process, () => project);
            var processRunner = new ProcessRunner();
            processRunner.Run(process);
        }
    }
}
