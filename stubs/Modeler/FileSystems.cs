// A stand-in for the Zenranix Modeler's file-system plugins, version control and packaging: only
// the members that mxconvert calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Plugins;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Progress;
using Zenranix.Modeler.VersionControl;

namespace Zenranix.Modeler.Plugins
{
    public interface IFileSystemPlugin
    {
        void Synchronize(IProject project);
        IEnumerable<string> GetProjectFiles(IProject project);
    }
}


namespace Zenranix.Modeler.Main.FileSystems
{
    public class FileSystemPluginRegistry
    {
        public static FileSystemPluginRegistry Instance { get; } = new FileSystemPluginRegistry();

        public IEnumerable<IFileSystemPlugin> Plugins { get; } = new IFileSystemPlugin[] { new ProjectFolderPlugin() };


        public void AddSynchronizeStep(Process process, Func<IProject> getProject)
        {
            process.Steps.Add(() => {
                foreach (IFileSystemPlugin plugin in this.Plugins)
                {
                    plugin.Synchronize(getProject());
                }
            });
        }
    }


    /// <summary>
    /// Holds the files under the project folder, subfolders included, as paths relative to it;
    /// the version-control snapshot is left out.
    /// </summary>
    class ProjectFolderPlugin : IFileSystemPlugin
    {
        readonly Dictionary<string, List<string>> projectFiles = new Dictionary<string, List<string>>();


        public void Synchronize(IProject project)
        {
            string snapshotFilePath = RevSnapshotter.GetSnapshotFilePath(project);
            this.projectFiles[project.ProjectDir] = Directory.GetFiles(project.ProjectDir, "*", SearchOption.AllDirectories)
                .Where(f => f != snapshotFilePath)
                .Select(f => PathUtil.ToRelativePath(f, project.ProjectDir))
                .ToList();
        }


        public IEnumerable<string> GetProjectFiles(IProject project)
        {
            return this.projectFiles[project.ProjectDir];
        }
    }
}


namespace Zenranix.Modeler.VersionControl
{
    public interface IRevSnapshotter
    {
        bool SnapshotExists(IProject project);
    }


    [Service]
    public class RevSnapshotter : IRevSnapshotter
    {
        public static string GetSnapshotFilePath(IProject project)
        {
            return Path.Combine(project.ProjectDir, ".snapshot", "base.mpr");
        }


        public bool SnapshotExists(IProject project)
        {
            return File.Exists(GetSnapshotFilePath(project));
        }
    }
}


namespace Zenranix.Modeler.Packages
{
    public interface IPackagerFactory
    {
        Packager Create(string mpkFilePath, IProject project, string baseDirectory, string name);
    }


    [Service]
    public class PackagerFactory : IPackagerFactory
    {
        public Packager Create(string mpkFilePath, IProject project, string baseDirectory, string name)
        {
            return new Packager(mpkFilePath, baseDirectory);
        }
    }


    /// <summary>
    /// Writes a zip at the mpk path with each added file under its path relative to the base folder.
    /// </summary>
    public class Packager
    {
        readonly string mpkFilePath;
        readonly string baseDirectory;
        readonly List<string> files = new List<string>();

        public Packager(string mpkFilePath, string baseDirectory)
        {
            this.mpkFilePath = mpkFilePath;
            this.baseDirectory = baseDirectory;
        }


        public void AddFiles(IEnumerable<string> relativeFilePaths)
        {
            this.files.AddRange(relativeFilePaths);
        }


        public void Export()
        {
            using (ZipArchive archive = ZipFile.Open(this.mpkFilePath, ZipArchiveMode.Create))
            {
                foreach (string file in this.files)
                {
                    archive.CreateEntryFromFile(Path.Combine(this.baseDirectory, file), file.Replace(Path.DirectorySeparatorChar, '/'));
                }
            }
        }
    }
}
