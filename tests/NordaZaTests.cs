/*
 * Runs NordaZa.exe as a separate mono process inside a temporary launcher folder and judges its
 * work only by the files it leaves behind. A small program compiled once from AppSource serves as
 * app.exe and records the arguments it was started with in args.txt and started.txt beside itself.
 * Layout builds the folder, Run starts NordaZa and requires exit code 0 within 30 seconds, and
 * StartedWith waits for started.txt, because the tests expect the program to have started after
 * NordaZa has exited. The tests cover applying a zipped update, recovering from a failed one, a
 * partial download, a restart, argument quoting and a missing configuration.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;

using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs NordaZa.exe under mono in a temp launcher folder with the real update routine plug-in in Program/.
    /// </summary>
    public class NordaZaTests
    {
        /// <summary>
        /// args.txt gets one argument per line, so argument splitting can be checked exactly;
        /// started.txt joins them with spaces and is written second, so once it exists args.txt is
        /// complete.
        /// </summary>
        private const string AppSource =
            "class App { static void Main(string[] a) { System.IO.File.WriteAllLines(System.AppDomain.CurrentDomain.BaseDirectory + \"args.txt\", a); System.IO.File.WriteAllText(System.AppDomain.CurrentDomain.BaseDirectory + \"started.txt\", string.Join(\" \", a)); } }";

        /// <summary>
        /// The program is compiled at most once per test run, to a uniquely named file in the temp
        /// folder, and every test copies it.
        /// </summary>
        private static readonly Lazy<string> _app = new Lazy<string>(() =>
        {
            string path = Path.Combine(Path.GetTempPath(), "nordaza-app-" + Guid.NewGuid().ToString("N") + ".exe");
            CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = path }, AppSource);
            Assert.False(results.Errors.HasErrors);
            return path;
        });

        /// <summary>
        /// Puts NordaZa.exe and the plug-in base DLL at the root, with Launcher.cfg, an empty
        /// Download folder and the program folder holding app.exe, the update routines DLL and any
        /// extra files, each containing its own name.
        /// </summary>
        private static void Layout(TempFolder temp, string programFolder, params string[] extraFiles)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in new[] { "NordaZa.exe", "NordaZa.UpdateRoutines.Plugin.Base.dll" })
            {
                File.Copy(Path.Combine(bin, file), temp.File(file));
            }
            // LaunchingExecutable names the file inside the program folder that NordaZa is
            // expected to start.
            File.WriteAllText(temp.File("Launcher.cfg"),
                "<UpdateConfiguration><LaunchingExecutable>app.exe</LaunchingExecutable></UpdateConfiguration>");
            Directory.CreateDirectory(temp.File("Download"));
            Directory.CreateDirectory(temp.File(programFolder));
            File.Copy(_app.Value, Path.Combine(temp.File(programFolder), "app.exe"));
            File.Copy(Path.Combine(bin, "NordaZa.UpdateRoutines.dll"), Path.Combine(temp.File(programFolder), "NordaZa.UpdateRoutines.dll"));
            foreach (string file in extraFiles)
            {
                File.WriteAllText(Path.Combine(temp.File(programFolder), file), file);
            }
        }

        private static void Run(TempFolder temp, string args)
        {
            // The executable path is quoted so a temp path containing spaces stays one argument;
            // the test's arguments are passed on unchanged.
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + temp.File("NordaZa.exe") + "\" " + args) { UseShellExecute = false }))
            {
                // WaitForExit returns false after 30000 ms, which fails the test instead of
                // letting it hang.
                Assert.True(process.WaitForExit(30000));
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static string StartedWith(TempFolder temp)
        {
            string started = Path.Combine(temp.File("Program"), "started.txt");
            // Polls for at most 150 × 100 ms = 15 seconds, then waits another 100 ms; if the file
            // never appears, ReadAllText throws and the test fails.
            for (int i = 0; i < 150 && !File.Exists(started); i++)
            {
                Thread.Sleep(100);
            }
            Thread.Sleep(100);
            return File.ReadAllText(started);
        }

        [Fact]
        public void Start_AppliesZipPayload_EmptiesDownload_AndStartsNewProgram()
        {
            using var temp = new TempFolder();
            Layout(temp, "Program", "old.txt");
            string payload = temp.File("payload");
            Directory.CreateDirectory(payload);
            File.Copy(_app.Value, Path.Combine(payload, "app.exe"));
            File.WriteAllText(Path.Combine(payload, "new.txt"), "new");
            // The payload zip holds a new app.exe and new.txt, so old.txt disappearing shows the
            // program folder was replaced rather than merged.
            ZipFile.CreateFromDirectory(payload, temp.File("Download/update.zip"));

            Run(temp, "-file x");

            Assert.Equal("-file x", StartedWith(temp));
            Assert.True(File.Exists(temp.File("Program/new.txt")));
            Assert.False(File.Exists(temp.File("Program/old.txt")));
            Assert.Empty(Directory.GetFileSystemEntries(temp.File("Download")));
            Assert.False(Directory.Exists(temp.File("Backup")));
        }

        [Fact]
        public void FailedUpdate_LeavesBackupWithoutProgram_AndNextStartRevertsAndStarts()
        {
            using var temp = new TempFolder();
            Layout(temp, "Program", "old.txt");
            // A Download entry that is not a valid zip makes the update fail.
            File.WriteAllText(temp.File("Download/update.zip"), "not a zip");

            Run(temp, "");

            // After the failed update the program folder is gone and its old files sit in Backup;
            // the second run is expected to restore them and start the program.
            Assert.False(Directory.Exists(temp.File("Program")));
            Assert.True(File.Exists(temp.File("Backup/old.txt")));
            Assert.Empty(Directory.GetFileSystemEntries(temp.File("Download")));

            Run(temp, "-again");

            Assert.Equal("-again", StartedWith(temp));
            Assert.True(File.Exists(temp.File("Program/old.txt")));
            Assert.False(Directory.Exists(temp.File("Backup")));
        }

        [Fact]
        public void PartFileInDownload_MeansNoUpdateReady()
        {
            using var temp = new TempFolder();
            Layout(temp, "Program", "old.txt");
            File.WriteAllText(temp.File("Download/update.zip"), "not a zip");
            // With a .part file present, no update is ready: the program starts unchanged and both
            // downloaded files stay.
            File.WriteAllText(temp.File("Download/next.part"), "");

            Run(temp, "");

            Assert.Equal("", StartedWith(temp));
            Assert.True(File.Exists(temp.File("Program/old.txt")));
            Assert.Equal(2, Directory.GetFiles(temp.File("Download")).Length);
        }

        [Fact]
        public void Restart_StartsAppWithShowRegistration_WhenCallerHasGone()
        {
            using var temp = new TempFolder();
            Layout(temp, "Program");

            // With -restart and a one-second timeout, the program is expected to start with
            // -showRegistration instead of the arguments given.
            Run(temp, "-restart -timeoutSeconds=1");

            Assert.Equal("-showRegistration", StartedWith(temp));
        }

        [Fact]
        public void Start_PassesAnArgumentWithSpacesOnAsOneArgument()
        {
            using var temp = new TempFolder();
            Layout(temp, "Program");

            Run(temp, "-file \"My Pictures/cat.png\"");

            // Only waits for the start; the argument check reads args.txt, where the quoted path
            // with its space must be one line.
            StartedWith(temp);
            Assert.Equal(new[] { "-file", "My Pictures/cat.png" }, File.ReadAllLines(Path.Combine(temp.File("Program"), "args.txt")));
        }

        [Fact]
        public void MissingLauncherConfiguration_EndsQuietlyWithoutStartingTheProgram()
        {
            using var temp = new TempFolder();
            Layout(temp, "Program");
            File.Delete(temp.File("Launcher.cfg"));

            Run(temp, "");

            // Checked straight after NordaZa exits; Run has already required exit code 0.
            Assert.False(File.Exists(Path.Combine(temp.File("Program"), "started.txt")));
        }
    }
}
