/*
 * Drives the whole command. It parses arguments into ConversionSettings, validates them, then
 * converts each input in order, expanding a directory input into the mpk files directly inside it.
 * Each mpk is unpacked into a temporary folder, and its mpr is version-checked, loaded and
 * converted. The project is then made current, synchronized with the file-system plug-ins, checked
 * for problems, saved over the unpacked mpr and packed to the output path. Progress goes to the
 * console, and the return value is the exit code: 0, Program.ERROR_PARSING_OPTIONS or
 * Program.ERROR_CONVERT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenranix.Modeler.Core;
using Zenranix.Modeler.Main;
using Zenranix.Modeler.Main.FileSystems;
using Zenranix.Modeler.Packages;
using Zenranix.Modeler.Plugins;
using Zenranix.Modeler.Projects;
using Zenranix.Modeler.Projects.Conversions;
using Zenranix.Modeler.Storage;
using Zenranix.Modeler.Utility;
using Zenranix.Modeler.Utility.Progress;
using IProblems = Zenranix.Modeler.Common.IProblems;
using ProblemSeverity = Zenranix.Modeler.Common.ProblemSeverity;

namespace Zenranix.MxConvert
{
    [Service]
    class Converter : IConverter
    {
        readonly IOptionsParser optionsParser;
        readonly IMprHandler mprHandler;
        readonly IMpkHandler mpkHandler;
        readonly IFileSystem fileSystem;
        readonly IHelpProvider helpProvider;
        readonly IProjectHandler projectHandler;
        readonly IFileSystemSynchronizer fileSystemSynchronizer;

        public Converter([NotNull] IOptionsParser optionsParser, [NotNull] IMprHandler mprHandler,
            [NotNull] IMpkHandler mpkHandler, [NotNull] IFileSystem fileSystem, [NotNull] IHelpProvider helpProvider,
            [NotNull] IProjectHandler projectHandler, [NotNull] IFileSystemSynchronizer fileSystemSynchronizer)
        {
            if (optionsParser == null) {
                throw new ArgumentNullException(nameof(optionsParser));
            }
            if (mprHandler == null) {
                throw new ArgumentNullException(nameof(mprHandler));
            }
            if (mpkHandler == null) {
                throw new ArgumentNullException(nameof(mpkHandler));
            }
            if (fileSystem == null) {
                throw new ArgumentNullException(nameof(fileSystem));
            }
            if (helpProvider == null) {
                throw new ArgumentNullException(nameof(helpProvider));
            }
            if (projectHandler == null) {
                throw new ArgumentNullException(nameof(projectHandler));
            }
            if (fileSystemSynchronizer == null) {
                throw new ArgumentNullException(nameof(fileSystemSynchronizer));
            }
            this.optionsParser = optionsParser;
            this.mprHandler = mprHandler;
            this.mpkHandler = mpkHandler;
            this.fileSystem = fileSystem;
            this.helpProvider = helpProvider;
            this.projectHandler = projectHandler;
            this.fileSystemSynchronizer = fileSystemSynchronizer;
        }


        public int Convert(IEnumerable<string> commandLineArguments)
        {
            ConversionSettings conversionSettings = ParseOptions(commandLineArguments);
            // A null here covers both a parse failure and a help request, and both return
            // ERROR_PARSING_OPTIONS.
            if (conversionSettings == null) {
                return Program.ERROR_PARSING_OPTIONS;
            }
            try {
                Console.WriteLine($"This is MxConvert, version {ModelerVersion.GetVersionText()}.{Environment.NewLine}");
                // Validation runs once before any file is touched, so a bad path ends the run with
                // nothing converted.
                conversionSettings.Check();
                // Inputs are handled in order, and the first failure skips the rest; outputs
                // already written for earlier inputs stay in place.
                foreach (string input in conversionSettings.Input) {
                    Convert(conversionSettings, input);
                }
                Console.WriteLine("MxConvert finished.");
            }
            catch (Exception exception) {
                // Any exception, including ConversionException from Check, is printed in full with
                // its stack trace and mapped to ERROR_CONVERT.
                Console.WriteLine($"Conversion failed: {exception}");
                return Program.ERROR_CONVERT;
            }
            return 0;
        }


        /// <summary>
        /// Resolves one command-line input to concrete mpk and output pairs. A directory recurses
        /// once per mpk file found in it, and each such file then takes the file branch.
        /// </summary>
        void Convert(ConversionSettings conversionSettings, string input)
        {
            if (conversionSettings.IsDirectory(input))
            {
                // Only the top level is scanned, so mpk files in subfolders are ignored, and an
                // empty folder converts nothing without error.
                string[] mpkFilePaths = fileSystem.GetFilesInDirectory(input, "*.mpk", SearchOption.TopDirectoryOnly);
                foreach (string mpkFilePath in mpkFilePaths)
                {
                    Convert(conversionSettings, mpkFilePath);
                }
                return;
            }

            string outputFilePath = conversionSettings.Output;
            // With a directory output the input's file name is kept, so input 'in/app.mpk' and
            // output 'out/' give 'out/app.mpk'; otherwise Output itself is the file path.
            if (conversionSettings.IsDirectory(outputFilePath))
            {
                string fileName = Path.GetFileName(input);
                if (fileName == null)
                {
                    throw new InvalidOperationException("The specified input file is not valid.");
                }
                outputFilePath = Path.Combine(outputFilePath, fileName);
            }
            Convert(input, outputFilePath);
        }


        /// <summary>
        /// Runs the per-file steps in a fixed order. The version check reads the unpacked mpr
        /// before LoadMpr converts it, and SaveMpr writes the converted mpr before the package is
        /// created.
        /// </summary>
        void Convert(string inputFilePath, string outputFilePath)
        {
            // Each file gets its own random temp folder so several inputs never unpack over each
            // other; it is removed whether or not the steps succeed.
            string temporaryDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try {
                Console.WriteLine("Unpacking the input mpk file '{0}'.", inputFilePath);
                string mprFilePath = UnpackMpk(temporaryDirectory, inputFilePath);
                Console.WriteLine("Found the input mpr file '{0}'.", mprFilePath);
                Console.WriteLine("Checking the version of the mpr file.");
                string projectVersion = mprHandler.CheckMprVersion(mprFilePath);
                Console.WriteLine("The mpr file version is '{0}'.", projectVersion);
                Console.WriteLine("Converting the mpr file.");
                IProject project = mprHandler.LoadMpr(mprFilePath);
                projectHandler.SetCurrentProject(project);
                Console.WriteLine("Checking project for errors.");
                fileSystemSynchronizer.SynchronizeFileSystem(project);
                IProblems projectProblems = projectHandler.CheckProject(project);

                // The problem list is fetched once per severity, and problems of any other
                // severity are not counted.
                int numberOfErrors = projectProblems.GetAllProblems().Count(p => p.Severity == ProblemSeverity.Error);
                int numberOfWarnings = projectProblems.GetAllProblems().Count(p => p.Severity == ProblemSeverity.Warning);
                int numberOfDeprecations = projectProblems.GetAllProblems().Count(p => p.Severity == ProblemSeverity.Deprecation);
                Console.WriteLine($"The project contains {numberOfErrors} errors, {numberOfWarnings} warnings and {numberOfDeprecations} deprecations.");

                Console.WriteLine("Saving the converted mpr file.");
                // The converted project overwrites the mpr inside the temporary folder; the input
                // mpk itself is not written.
                mprHandler.SaveMpr(project, mprFilePath);
                Console.WriteLine("Exporting the output mpk file '{0}'.", outputFilePath);
                ExportMpk(project, outputFilePath);
            }
            finally {
                Console.WriteLine("Removing temporary files.");
                // The existence check matters because a failure before or during unpacking can
                // leave no folder to delete.
                if (fileSystem.DirectoryExists(temporaryDirectory)) {
                    fileSystem.DeleteDirectory(temporaryDirectory);
                }
            }
            Console.WriteLine();
        }


        /// <summary>
        /// Returns null after printing help. A parse error gets the short hint, preceded by the
        /// option error message when there is one; -h or --help gets the full text.
        /// </summary>
        ConversionSettings ParseOptions(IEnumerable<string> commandLineArguments)
        {
            ConversionSettings conversionSettings;
            try {
                conversionSettings = optionsParser.Parse(commandLineArguments);
            }
            catch (InvalidOperationException exception) {
                // OptionsParser wraps OptionException in InvalidOperationException, so the inner
                // message names the specific option error.
                if (exception.InnerException != null) {
                    Console.WriteLine(exception.InnerException.Message);
                }
                helpProvider.ShowHelp(optionsParser, true);
                return null;
            }
            if (optionsParser.ShowHelp) {
                helpProvider.ShowHelp(optionsParser, false);
                return null;
            }
            return conversionSettings;
        }


        /// <summary>
        /// Extracts into the given folder and returns the one mpr at its top level; GetMprFilePath
        /// throws if there are none or several.
        /// </summary>
        string UnpackMpk(string projectDirectory, string inputFilePath)
        {
            mpkHandler.UnpackMpk(inputFilePath, projectDirectory);
            return mpkHandler.GetMprFilePath(projectDirectory);
        }


        void ExportMpk(IProject project, string mpkFilePath)
        {
            mpkHandler.CreateMpk(project, mpkFilePath);
        }
    }
}
