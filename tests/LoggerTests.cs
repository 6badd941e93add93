/*
 * Checks the logger in two runs. The first confirms that an entry lands in the dated log file
 * under the application data folder. The second confirms that a run whose log folder cannot be
 * created still gets past its first Log call. That run happens in a separate AppDomain, so the
 * logger starts fresh there under the broken environment, and the environment is restored
 * afterwards.
 */
using System;
using System.IO;
using JaldaRel.Data.Enums;
using Xunit;

namespace PstSplitter.Tests
{
    public class LoggerTests
    {
        /// <summary>
        /// Static so that DoCallBack can run it in the other domain without a target object to
        /// carry across.
        /// </summary>
        private static void LogOnce()
        {
            JaldaRel.Logger.Logger.Log("first entry", LogErrorTypes.Warning);
        }

        [Fact]
        public void LogWritesTheMessageToTheDatedLogFile()
        {
            // Called for its side effect: it runs the Pst static constructor, which points
            // XDG_CONFIG_HOME at a new folder before the logger first runs.
            Pst.NewFolder();
            var message = "log test " + Guid.NewGuid();

            JaldaRel.Logger.Logger.Log(message, LogErrorTypes.Warning);

            // The file name carries the month and day, so the path is rebuilt from the current
            // date.
            var logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "braveBex", "PSTSplitter", "Logs",
                string.Format("PSTSplitter_{0:MM}_{0:dd}.log", DateTime.Now));
            // ReadWrite sharing allows the read while the logger may still hold the file open for
            // writing.
            using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("Log type \"Warning\": " + message, reader.ReadToEnd());
            }

            // A run whose log folder cannot be made and that may not create the event source:
            // its first Log still returns.
            var blocked = Path.Combine(Pst.NewFolder(), "blocked");
            // A plain file sits where the configuration folder should be, so no folder can be
            // created beneath it.
            File.WriteAllText(blocked, string.Empty);
            var configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", blocked);
            // Mono's local event log is placed under the same file path, so it cannot be created
            // either.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(blocked, "events"));
            var run = AppDomain.CreateDomain("run", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                run.DoCallBack(LogOnce);
            }
            finally
            {
                AppDomain.Unload(run);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }
    }
}
