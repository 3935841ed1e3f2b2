/*
 * Holds the input paths and the single output path parsed from the command line, and checks them
 * against the file system before any conversion runs. Check runs the input rules before the output
 * rules and throws ConversionException at the first one that fails. Converter also uses
 * IsDirectory to decide whether an input expands into its mpk files and whether the output is a
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenranix.Modeler.Utility;

namespace Zenranix.MxConvert
{
    public class ConversionSettings
    {
        readonly IFileSystem fileSystem;

        public List<string> Input { get; set; }
        public string Output { get; set; }


        public ConversionSettings([NotNull] IFileSystem fileSystem)
        {
            if (fileSystem == null) {
                throw new ArgumentNullException(nameof(fileSystem));
            }
            this.fileSystem = fileSystem;
        }


        /// <summary>
        /// Input and Output must both be set first, as OptionsParser.Parse does.
        /// </summary>
        public void Check()
        {
            CheckInput();
            CheckOutput();
        }


        void CheckInput()
        {
            foreach (string input in this.Input)
            {
                if (input == this.Output)
                {
                    throw new ConversionException($"The input file '{input}' cannot be the same as the output '{this.Output}'.");                    
                }
                // Directories skip the existence and extension checks, so a path ending in '/'
                // that does not exist yet is not rejected here.
                if (!IsDirectory(input))
                {
                    if (!fileSystem.FileExists(input))
                    {
                        throw new ConversionException($"The input file '{input}' does not exist.");
                    }
                    string extension = Path.GetExtension(input);
                    // The extension match ignores case, so 'a.MPK' passes while 'a.zip' or a name
                    // without an extension fails.
                    if (string.IsNullOrEmpty(extension) || extension.ToLower() != ".mpk")
                    {
                        throw new ConversionException($"The input file '{input}' is not an mpk file.");
                    }
                }
            }
        }


        void CheckOutput()
        {
            if (!IsDirectory(this.Output))
            {
                // A file output is allowed only for exactly one input that is a file; two inputs,
                // or one folder, with output 'out.mpk' throw.
                if (this.Input.Count != 1 || IsDirectory(this.Input.First()))
                {
                    throw new ConversionException("The output must be a directory because more than one input file or an input directory is specified.");
                }
                if (fileSystem.FileExists(Output))
                {
                    throw new ConversionException($"The output file '{this.Output}' already exists.");
                }
            }
            // This runs for both file and directory outputs. For 'dist/app.mpk' the parent 'dist'
            // must already exist. A bare 'app.mpk' has no parent and passes.
            string directory = Path.GetDirectoryName(this.Output);
            if (!string.IsNullOrEmpty(directory) && !fileSystem.DirectoryExists(directory))
            {
                throw new ConversionException($"The output directory '{directory}' does not exist.");
            }
        }


        /// <summary>
        /// An existing file is never a directory. Otherwise, a trailing '/' or an existing folder
        /// makes the path a directory, so 'out/' counts even before it exists.
        /// </summary>
        public bool IsDirectory(string path)
        {
            if (fileSystem.FileExists(path))
            {
                return false;
            }
            return path.EndsWith("/") || fileSystem.DirectoryExists(path);
        }
    }
}
