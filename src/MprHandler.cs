/*
 * Handles the mpr project file. It reads the file's metadata to check that its version is
 * supported, loads the project from the database and forces a silent conversion, and saves it
 * through the project saver. Converter calls CheckMprVersion before LoadMpr, so an unsupported
 * file fails before loading. Every failure is raised as InvalidOperationException.
 */
using System;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Main;
using Zenranix.Modeler.Operations;
using Zenranix.Modeler.Projects;
using Zenranix.Modeler.Projects.Conversions;
using Zenranix.Modeler.Storage;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxConvert
{
    [Service]
    class MprHandler : IMprHandler
    {
        readonly IProjectSaver projectSaver;

        public MprHandler([NotNull] IProjectSaver projectSaver)
        {
            this.projectSaver = projectSaver ?? throw new ArgumentNullException(nameof(projectSaver));
        }


        public string CheckMprVersion(string mprFilePath)
        {
            Result<Metadata> metadataResult = MetadataUtil.RetrieveMetadata(mprFilePath);
            // A metadata read failure keeps its original exception as the inner exception.
            if (metadataResult.Failed)
            {
                throw new InvalidOperationException(metadataResult.ErrorMessage, metadataResult.Exception);
            }
            string projectVersion = metadataResult.Value.ProductVersion;
            if (ModelerVersion.CheckProjectVersion(projectVersion).Failed)
            {
                throw new InvalidOperationException($"The version '{projectVersion}' of the mpr file is not supported.");
            }
            return projectVersion;
        }


        public IProject LoadMpr(string mprFilePath)
        {
            Project project = Database.Do(mprFilePath, false, db => db.Load<Project>());
            // ConvertProject returning false becomes an exception, which Converter reports as a
            // failed conversion with ERROR_CONVERT.
            if (!project.ConvertProject(mprFilePath, ConversionMode.ForceSilentConversion))
            {
                throw new InvalidOperationException("The project could not be converted");
            }
            return project;
        }


        public void SaveMpr(IProject project, string mprFilePath)
        {
            projectSaver.SaveProject(project, mprFilePath);
        }
    }
}
