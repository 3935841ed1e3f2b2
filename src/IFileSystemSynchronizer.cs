/*
 * Runs file-system plug-in synchronization for a project before Converter checks it.
 */
using Zenranix.Modeler.Core;

namespace Zenranix.MxConvert
{
    public interface IFileSystemSynchronizer
    {
        void SynchronizeFileSystem(IProject project);
    }
}
