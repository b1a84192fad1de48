using IXVEVO.Displays.Log;
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Threading;
using Xunit;

namespace IXVEVO.Landarex.Host.Scheduler.Tests
{
    /// <summary>
    /// Runs the scheduler as a scheduled task would, and the rules its jobs rest on.
    /// </summary>
    public class SchedulerTests
    {
        /// <summary>
        /// The stand-ins' folder
        /// </summary>
        private static readonly string Stubs = Path.GetFullPath("../../../../../stubs");

        /// <summary>
        /// Makes fresh folders, with LogLevel in the registry where it is given.
        /// </summary>
        private static string NewFolder(string logLevel = null)
        {
            // A new GUID folder per call keeps tests from sharing logs, registry values or window
            // files.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Mirrors a LocalMachine subkey as folders under MONO_REGISTRY_PATH, the folder Start
            // points that variable at.
            string key = folder + "/MONO_REGISTRY_PATH/LocalMachine/software/ixvevo/displayservice";
            Directory.CreateDirectory(key);
            Directory.CreateDirectory(folder + "/USER32_WINDOWS");
            if (logLevel != null)
            {
                // With no logLevel, no values.xml is written, so the LogLevel value is missing.
                File.WriteAllText(key + "/values.xml", $"<values><value name=\"LogLevel\" type=\"string\">{logLevel}</value></values>");
            }
            return folder;
        }

        /// <summary>
        /// Starts a program in the folders.
        /// </summary>
        private static Process Start(string folder, string file, string arguments, bool withStubs)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            foreach (string name in new[] { "XDG_DATA_HOME", "MONO_REGISTRY_PATH", "USER32_WINDOWS" })
            {
                info.EnvironmentVariables[name] = folder + "/" + name;
            }
            // An empty LD_LIBRARY_PATH leaves the libraries in Stubs unloaded. That is the
            // missing-User32 case.
            info.EnvironmentVariables["LD_LIBRARY_PATH"] = withStubs ? Stubs : string.Empty;
            return Process.Start(info);
        }

        /// <summary>
        /// Runs the scheduler to its end and returns its log.
        /// </summary>
        private static string Run(string folder, string arguments, bool withStubs = true)
        {
            Start(folder, "mono", "HPDisplayManagerScheduler.exe " + arguments, withStubs).WaitForExit();
            return File.ReadAllText(folder + "/XDG_DATA_HOME\\IXVEVO\\IXVEVO Scheduler/HPSchedulerLog.log");
        }

        /// <summary>
        /// No argument: a warning, then the end 5 s later.
        /// </summary>
        [Fact]
        public void NoArgumentLogsWarning()
        {
            var watch = Stopwatch.StartNew();
            Assert.Contains("Warning Scheduler::Main - Argument is null", Run(NewFolder(), string.Empty));
            // 4.9 allows timer slack below the 5 s wait, and 30 bounds a hung run.
            Assert.InRange(watch.Elapsed.TotalSeconds, 4.9, 30);
        }

        /// <summary>
        /// SendMessage answers 0 where no Display Service runs; once it runs, it receives the trimmed argument.
        /// </summary>
        [Fact]
        public void SendsToDisplayService()
        {
            string folder = NewFolder();
            Assert.Contains("Return val : 0", Run(folder, "hello"));
            Process service = Start(folder, Stubs + "/display-service", string.Empty, true);
            // After 5000 ms the test goes on even if the window file never appeared.
            SpinWait.SpinUntil(() => File.Exists(folder + "/USER32_WINDOWS/IXVEVO Display Service"), 5000);
            string log = Run(folder, "\"  hello world  \"");
            service.Kill();
            // The outer spaces were trimmed before sending. Output written before Kill stays
            // readable from the redirected stream.
            Assert.Equal("100 12 hello world", service.StandardOutput.ReadLine());
            Assert.Contains("Informational Scheduler::Main - Message to be send : hello world", log);
            Assert.Contains("Return val : 1", log);
        }

        /// <summary>
        /// User32 missing: the exception is logged.
        /// </summary>
        [Fact]
        public void MissingUser32LogsException()
        {
            // \w+ takes any not-found exception type, such as DllNotFoundException or
            // EntryPointNotFoundException.
            Assert.Matches(@"Error System\.\w+NotFoundException: FindWindow", Run(NewFolder(), "hello", false));
        }

        /// <summary>
        /// LogLevel Warning in the registry leaves Informational lines out.
        /// </summary>
        [Fact]
        public void RegistryLogLevelFiltersLog()
        {
            // An empty log shows the run wrote nothing at Warning or above.
            Assert.Empty(Run(NewFolder("Warning"), "hello"));
        }

        /// <summary>
        /// LogAlways writes all, Warning leaves Informational out, clearLog empties the log.
        /// </summary>
        [Fact]
        public void FileLoggerLevelsAndClearLog()
        {
            string folder = NewFolder();
            new FileLogger(folder, "a.log", EventLevel.LogAlways, true).WriteLog(EventLevel.Verbose, "verbose");
            var warning = new FileLogger(folder, "a.log", EventLevel.Warning, false);
            warning.WriteLog(EventLevel.Informational, "informational");
            warning.WriteLog(EventLevel.Warning, "warning");
            // Verbose passed only through LogAlways. Informational (4) is above Warning (3), so it
            // is absent.
            Assert.Matches("Verbose verbose\r?\n.* Warning warning\r?\n$", File.ReadAllText(folder + "/a.log"));
            // The constructor alone empties the file when clearLog is set.
            new FileLogger(folder, "a.log", EventLevel.Warning, true);
            Assert.Empty(File.ReadAllText(folder + "/a.log"));
        }
    }
}
