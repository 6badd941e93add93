using System;
using System.IO;
using JaldaRel.Data.Enums;
using Xunit;

namespace PstSplitter.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogWritesTheMessageToTheDatedLogFile()
        {
            Pst.NewFolder();
            var message = "log test " + Guid.NewGuid();

            JaldaRel.Logger.Logger.Log(message, LogErrorTypes.Warning);

            var logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "braveBex", "PSTSplitter", "Logs",
                string.Format("PSTSplitter_{0:MM}_{0:dd}.log", DateTime.Now));
            using (var reader = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("Log type \"Warning\": " + message, reader.ReadToEnd());
            }
        }
    }
}
