/*
 * Each test runs Program.Main end to end inside its own random temporary folder, which holds "in"
 * and "out" subfolders. MakePackage builds mpk inputs as zip archives, and Run captures everything
 * Main prints to the console. The tests then check the exit code (0 for success, 2 for usage, 3
 * for a failed conversion), the printed messages, and what Main did or did not write under "out".
 * xUnit creates a new instance for each test, so the constructor and Dispose create and delete a
 * fresh folder every time.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

// Program.Main writes to the one shared console, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenranix.MxConvert.Tests
{
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Version 7.2.0 is older than the stub Modeler's 8.0.0, so conversion succeeds. The two
        /// "Home" documents give exactly one duplicate-name error, which ConvertsOnePackage expects
        /// as "1 errors".
        /// </summary>
        const string OldProject = "<Project ProductVersion=\"7.2.0\"><Document Name=\"Home\"/><Document Name=\"Home\"/><Document Name=\"Login\"/></Project>";

        /// <summary>
        /// A random name under the temp path keeps each test's files apart from every other test's.
        /// </summary>
        readonly string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(this.directory, "in"));
            Directory.CreateDirectory(Path.Combine(this.directory, "out"));
        }


        public void Dispose()
        {
            // The recursive delete also removes anything Program.Main wrote, such as converted
            // packages.
            Directory.Delete(this.directory, true);
        }


        string PathOf(string relativePath)
        {
            return Path.Combine(this.directory, relativePath);
        }


        /// <summary>
        /// Writes a package with the given entries, as name and content pairs.
        /// </summary>
        string MakePackage(string relativePath, params string[] entries)
        {
            // Entries come in pairs: an even index holds a name and the next index holds its
            // content. An odd count makes entries[i + 1] run past the end and throw.
            using (ZipArchive archive = ZipFile.Open(PathOf(relativePath), ZipArchiveMode.Create))
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    // Disposing the writer closes this entry's stream before the next CreateEntry,
                    // because a zip in Create mode lets only one entry be open for writing at a
                    // time.
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(entries[i]).Open()))
                    {
                        writer.Write(entries[i + 1]);
                    }
                }
            }
            return PathOf(relativePath);
        }


        static (int, string) Run(params string[] args)
        {
            // The real console is restored in the finally block even when Main throws, so later
            // tests do not write into a dead StringWriter.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                // The tuple is built before the finally runs, so the captured text already holds
                // everything Main printed.
                return (Program.Main(args), output.ToString());
            }
            finally {
                Console.SetOut(console);
            }
        }


        [Fact]
        public void HelpPrintsOptionsAndExitStatuses()
        {
            (int exitCode, string output) = Run("--help");

            Assert.Equal(2, exitCode);
            Assert.Contains("version 8.0.0", output);
            Assert.Contains("-h, --help", output);
            Assert.Contains("3  if the conversion failed.", output);
        }


        [Fact]
        public void MissingOutputPrintsShortUsage()
        {
            (int exitCode, string output) = Run("a.mpk");

            Assert.Equal(2, exitCode);
            Assert.Contains("No input or output specified.", output);
            Assert.Contains("Try 'mxconvert --help'", output);
            Assert.DoesNotContain("Options:", output);
        }


        /// <summary>
        /// Each row gives space-separated inputs, the output and an expected message. For example,
        /// "in/a.mpk in/c.mpk" with "out/b.mpk" becomes three absolute arguments, the last being
        /// the output. A trailing "/" stays on the combined path.
        /// </summary>
        [Theory]
        [InlineData("in/a.mpk", "in/a.mpk", "cannot be the same as the output")]
        [InlineData("in/missing.mpk", "out/", "does not exist.")]
        [InlineData("in/a.txt", "out/", "is not an mpk file.")]
        [InlineData("in/a.mpk in/c.mpk", "out/b.mpk", "The output must be a directory")]
        [InlineData("in", "out/b.mpk", "The output must be a directory")]
        [InlineData("in/a.mpk", "in/c.mpk", "already exists.")]
        [InlineData("in/a.mpk", "missing/b.mpk", "The output directory")]
        public void SettingsErrorsFailBeforeWriting(string inputs, string output, string message)
        {
            MakePackage("in/a.mpk", "App.mpr", OldProject);
            MakePackage("in/c.mpk", "App.mpr", OldProject);
            File.WriteAllText(PathOf("in/a.txt"), OldProject);
            // PathOf is applied to every argument, so Main sees absolute paths under the test
            // folder.
            string[] args = inputs.Split(' ').Append(output).Select(PathOf).ToArray();

            (int exitCode, string printed) = Run(args);

            // Settings errors exit with 3, like conversion errors, but must leave "out" empty and
            // must not create the "missing" folder.
            Assert.Equal(3, exitCode);
            Assert.Contains("Conversion failed: ", printed);
            Assert.Contains(message, printed);
            Assert.Empty(Directory.GetFileSystemEntries(PathOf("out")));
            Assert.False(Directory.Exists(PathOf("missing")));
        }


        [Fact]
        public void ConvertsOnePackage()
        {
            // The ".snapshot/base.mpr" entry checks that the version-control snapshot goes through
            // to the output package.
            string input = MakePackage("in/a.mpk", "App.mpr", OldProject, "widgets/w.txt", "widget", ".snapshot/base.mpr", OldProject);

            (int exitCode, string output) = Run(input, PathOf("out/b.mpk"));

            Assert.Equal(0, exitCode);
            Assert.Contains("The mpr file version is '7.2.0'.", output);
            Assert.Contains("The project contains 1 errors, 0 warnings and 0 deprecations.", output);
            Assert.Contains("MxConvert finished.", output);
            // The printed input mpr path shows where Main unpacked the package; its folder must be
            // gone once Main returns.
            string mprFilePath = Regex.Match(output, "Found the input mpr file '(.*)'").Groups[1].Value;
            Assert.False(Directory.Exists(Path.GetDirectoryName(mprFilePath)));
            using (ZipArchive archive = ZipFile.OpenRead(PathOf("out/b.mpk")))
            {
                // Ordinal order puts "." (0x2E) before "A" (0x41) and "w" (0x77), which fixes the
                // expected sequence.
                Assert.Equal(new[] { ".snapshot/base.mpr", "App.mpr", "widgets/w.txt" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
                XElement project = XDocument.Load(archive.GetEntry("App.mpr").Open()).Root;
                Assert.Equal("8.0.0", (string)project.Attribute("ProductVersion"));
                // The duplicate "Home" is reported as an error but left in the converted project.
                Assert.Equal(new[] { "Home", "Home", "Login" }, project.Elements("Document").Select(d => (string)d.Attribute("Name")));
                Assert.Equal("widget", new StreamReader(archive.GetEntry("widgets/w.txt").Open()).ReadToEnd());
            }
        }


        [Fact]
        public void ConvertsTheTopLevelPackagesOfAFolder()
        {
            MakePackage("in/a.mpk", "App.mpr", OldProject);
            MakePackage("in/c.mpk", "App.mpr", OldProject);
            Directory.CreateDirectory(PathOf("in/sub"));
            // A package in a subfolder must be ignored, so only a.mpk and c.mpk are expected.
            MakePackage("in/sub/d.mpk", "App.mpr", OldProject);

            (int exitCode, _) = Run(PathOf("in"), PathOf("out/"));

            Assert.Equal(0, exitCode);
            Assert.Equal(new[] { "a.mpk", "c.mpk" }, Directory.GetFiles(PathOf("out")).Select(Path.GetFileName).OrderBy(n => n));
        }


        /// <summary>
        /// The params array receives the rest of each row as entries. For example, 9.1.0 is newer
        /// than 8.0.0 and fails the version check, and "not xml" cannot be loaded as XML.
        /// </summary>
        [Theory]
        [InlineData("There are no mpr files present in the mpk.", "readme.txt", "text")]
        [InlineData("There is more than one mpr file present in the mpk.", "A.mpr", OldProject, "B.mpr", OldProject)]
        [InlineData("The version '9.1.0' of the mpr file is not supported.", "App.mpr", "<Project ProductVersion=\"9.1.0\"/>")]
        [InlineData("could not be read.", "App.mpr", "not xml")]
        public void BadPackageFails(string message, params string[] entries)
        {
            string input = MakePackage("in/a.mpk", entries);

            (int exitCode, string output) = Run(input, PathOf("out/"));

            Assert.Equal(3, exitCode);
            Assert.Contains(message, output);
            Assert.False(File.Exists(PathOf("out/a.mpk")));
        }


        [Fact]
        public void EntryOutsideTheUnpackFolderIsSkipped()
        {
            // The "../x.txt" entry would resolve outside the unpack folder; it is dropped, and the
            // conversion still succeeds.
            string input = MakePackage("in/a.mpk", "App.mpr", OldProject, "../x.txt", "outside");

            (int exitCode, _) = Run(input, PathOf("out/"));

            Assert.Equal(0, exitCode);
            using (ZipArchive archive = ZipFile.OpenRead(PathOf("out/a.mpk")))
            {
                Assert.Equal("App.mpr", Assert.Single(archive.Entries).FullName);
            }
        }


        [Fact]
        public void FailingInputStopsTheInputsAfterIt()
        {
            // The failing input comes first, so a.mpk must not be converted once processing stops
            // at bad.mpk.
            string bad = MakePackage("in/bad.mpk", "readme.txt", "text");
            string good = MakePackage("in/a.mpk", "App.mpr", OldProject);

            (int exitCode, _) = Run(bad, good, PathOf("out/"));

            Assert.Equal(3, exitCode);
            Assert.False(File.Exists(PathOf("out/a.mpk")));
        }
    }
}
