/*
 * Handles the mpk side of a conversion. It extracts the archive with DotNetZip into a folder,
 * finds the single mpr at that folder's top level, and later builds a new mpk from the converted
 * project. UnpackMpk and GetMprFilePath are called in that order on the same folder. CreateMpk
 * works from the project's directory and the plug-ins' file lists rather than from the archive's
 * entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Main.FileSystems;
using Zenranix.Modeler.Packages;
using Zenranix.Modeler.Plugins;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.VersionControl;

namespace Zenranix.MxConvert
{
    [Service]
    class MpkHandler : IMpkHandler 
    {
        readonly IFileSystem fileSystem;
        readonly IRevSnapshotter revSnapshotter;
        readonly IPackagerFactory packagerFactory;

        public MpkHandler([NotNull] IFileSystem fileSystem, [NotNull] IRevSnapshotter revSnapshotter,
            [NotNull] IPackagerFactory packagerFactory)
        {
            this.fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            this.revSnapshotter = revSnapshotter ?? throw new ArgumentNullException(nameof(revSnapshotter));
            this.packagerFactory = packagerFactory ?? throw new ArgumentNullException(nameof(packagerFactory));
        }


        public void UnpackMpk(string mpkFilePath, string targetDirectory)
        {
            using (ZipFile zipFile = new ZipFile(mpkFilePath))
            {
                foreach (ZipEntry entry in zipFile)
                {
                    // An entry is extracted only if PathUtil.IsInRootPath accepts its combined
                    // path against the target folder; any other entry is skipped without an error.
                    if (PathUtil.IsInRootPath(Path.Combine(targetDirectory, entry.FileName), targetDirectory))
                    {
                        entry.Extract(targetDirectory);
                    }
                }
            }
        }


        public string GetMprFilePath(string baseDirectory)
        {
            // Only the top level is searched, so an mpr inside a subfolder of the archive is not
            // found and the call throws.
            string[] mprFilePaths = fileSystem.GetFilesInDirectory(baseDirectory, "*.mpr", SearchOption.TopDirectoryOnly);
            if (mprFilePaths.Length == 0)
            {
                throw new InvalidOperationException("There are no mpr files present in the mpk.");
            }
            if (mprFilePaths.Length > 1)
            {
                throw new InvalidOperationException("There is more than one mpr file present in the mpk.");
            }
            return mprFilePaths[0];
        }


        public void CreateMpk(IProject project, string mpkFilePath)
        {
            Packager packager = packagerFactory.Create(mpkFilePath, project, project.ProjectDir, project.Name);
            List<string> projectFiles = new List<string>();
            // Every registered file-system plug-in adds the files it reports for the project to
            // one list for the packager.
            foreach (IFileSystemPlugin fileSystemPlugin in FileSystemPluginRegistry.Instance.Plugins)
            {
                projectFiles.AddRange(fileSystemPlugin.GetProjectFiles(project));
            }
            // The snapshot file is included only when one exists, and its path is given relative
            // to ProjectDir like the other entries passed to the packager.
            if (revSnapshotter.SnapshotExists(project))
            {
                projectFiles.Add(PathUtil.ToRelativePath(RevSnapshotter.GetSnapshotFilePath(project), project.ProjectDir));
            }
            packager.AddFiles(projectFiles);
            // Export runs only after all files are added, so the archive holds the full list.
            packager.Export();
        }
    }
}
