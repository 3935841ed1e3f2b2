/*
 * Builds a process named 'Synchronize File System' and lets the plug-in registry add its
 * synchronize step for the given project. It then runs the process before Converter checks that
 * project.
 */
using Zenranix.CommandLine.Shared;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Main.FileSystems;
using Zenranix.Modeler.Plugins;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Progress;

namespace Zenranix.MxConvert
{
    [Service]
    class FileSystemSynchronizer : IFileSystemSynchronizer
    {
        public void SynchronizeFileSystem(IProject project)
        {
            Process process = new Process("Synchronize File System");
            FileSystemPluginRegistry.Instance.AddSynchronizeStep(process, () => project);
            new ProcessRunner().Run(process);
        }
    }
}
