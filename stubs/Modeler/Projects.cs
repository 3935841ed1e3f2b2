// A stand-in for the Zenranix Modeler's project libraries: only the members that mxconvert calls.
// Its .mpr is an XML file: <Project ProductVersion="7.2.0"><Document Name="Home"/>...</Project>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Zenranix.Modeler.Common;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Main;
using Zenranix.Modeler.Projects;
using Zenranix.Modeler.Projects.Conversions;
using Zenranix.Modeler.Utility;

namespace Zenranix.Modeler.Core
{
    public interface IProject
    {
        string ProjectDir { get; }
        string Name { get; }
    }
}


namespace Zenranix.Modeler.Common
{
    public enum ProblemSeverity
    {
        Error,
        Warning,
        Deprecation
    }


    public class Problem
    {
        public ProblemSeverity Severity { get; }


        public Problem(ProblemSeverity severity)
        {
            this.Severity = severity;
        }
    }


    public interface IProblems
    {
        IEnumerable<Problem> GetAllProblems();
    }
}


namespace Zenranix.Modeler
{
    public class ModelerCore
    {
        public static ModelerCore Instance { get; } = new ModelerCore();

        public IProject Project { get; private set; }


        public void SetProject(IProject project, bool notify)
        {
            this.Project = project;
        }
    }
}


namespace Zenranix.Modeler.Main
{
    public static class ModelerVersion
    {
        public static string GetVersionText()
        {
            return "8.0.0";
        }


        /// <summary>
        /// Fails when the text is not a version or is newer than this Modeler.
        /// </summary>
        public static Result<Version> CheckProjectVersion(string versionText)
        {
            if (!Version.TryParse(versionText, out Version version))
            {
                return new Result<Version>($"'{versionText}' is not a version.", null);
            }
            if (version > Version.Parse(GetVersionText()))
            {
                return new Result<Version>($"The version '{versionText}' is newer than {GetVersionText()}.", null);
            }
            return new Result<Version>(version);
        }
    }
}


namespace Zenranix.Modeler.Projects.Conversions
{
    public enum ConversionMode
    {
        ForceSilentConversion
    }
}


namespace Zenranix.Modeler.Projects
{
    public class Project : IProject
    {
        readonly string filePath;

        public XDocument Document { get; }
        public string ProjectDir => Path.GetDirectoryName(this.filePath);
        public string Name => Path.GetFileNameWithoutExtension(this.filePath);


        public Project(string filePath, XDocument document)
        {
            this.filePath = filePath;
            this.Document = document;
        }


        /// <summary>
        /// Brings the project to this Modeler's version; false when its version is not supported.
        /// </summary>
        public bool ConvertProject(string mprFilePath, ConversionMode conversionMode)
        {
            if (ModelerVersion.CheckProjectVersion((string)this.Document.Root.Attribute("ProductVersion")).Failed)
            {
                return false;
            }
            this.Document.Root.SetAttributeValue("ProductVersion", ModelerVersion.GetVersionText());
            return true;
        }
    }


    public static class ProjectUtil
    {
        /// <summary>
        /// Gives an error for each document whose name an earlier document already has.
        /// </summary>
        public static IProblems Check(IProject project)
        {
            HashSet<string> names = new HashSet<string>();
            List<Problem> problems = new List<Problem>();
            foreach (XElement document in ((Project)project).Document.Root.Elements("Document"))
            {
                if (!names.Add((string)document.Attribute("Name")))
                {
                    problems.Add(new Problem(ProblemSeverity.Error));
                }
            }
            return new Problems(problems);
        }


        class Problems : IProblems
        {
            readonly List<Problem> problems;

            public Problems(List<Problem> problems)
            {
                this.problems = problems;
            }

            public IEnumerable<Problem> GetAllProblems()
            {
                return this.problems;
            }
        }
    }
}


namespace Zenranix.Modeler.Operations
{
    public interface IProjectSaver
    {
        void SaveProject(IProject project, string mprFilePath);
    }


    [Service]
    public class ProjectSaver : IProjectSaver
    {
        public void SaveProject(IProject project, string mprFilePath)
        {
            ((Project)project).Document.Save(mprFilePath);
        }
    }
}


namespace Zenranix.Modeler.Storage
{
    public class Metadata
    {
        public string ProductVersion { get; set; }
    }


    public static class MetadataUtil
    {
        public static Result<Metadata> RetrieveMetadata(string mprFilePath)
        {
            try
            {
                XAttribute productVersion = XDocument.Load(mprFilePath).Root.Attribute("ProductVersion")
                    ?? throw new InvalidDataException("The project has no ProductVersion.");
                return new Result<Metadata>(new Metadata { ProductVersion = productVersion.Value });
            }
            catch (Exception exception)
            {
                return new Result<Metadata>($"The metadata of '{mprFilePath}' could not be read.", exception);
            }
        }
    }


    /// <summary>
    /// The project file opened as a database; the stand-in only reads it.
    /// </summary>
    public class Database
    {
        readonly string filePath;
        readonly XDocument document;

        Database(string filePath)
        {
            this.filePath = filePath;
            this.document = XDocument.Load(filePath);
        }


        public static T Do<T>(string filePath, bool writable, Func<Database, T> action)
        {
            return action(new Database(filePath));
        }


        /// <summary>
        /// Makes the T that the file holds, from its path and its XML.
        /// </summary>
        public T Load<T>()
        {
            return (T)Activator.CreateInstance(typeof(T), this.filePath, this.document);
        }
    }
}
