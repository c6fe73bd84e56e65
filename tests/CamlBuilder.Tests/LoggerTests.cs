using System;
using System.IO;
using Xunit;

using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void InfoLineAndExceptionLandInTheDailyFile()
        {
            var marker = Guid.NewGuid().ToString();
            Logger.Instance.Log(LogMessageType.Info, "Started " + marker, "StartupHandler");
            Logger.Instance.Log(LogMessageType.Error, new InvalidOperationException("Failed " + marker));

            var logger = Logger.Instance;
            logger.Dispose();

            var log = File.ReadAllText(Path.Combine(logger.LogFolderPath, "CamlBuilder_" + logger.LastLoggingInitiated.ToString("MMddyyyy") + ".log"));
            Assert.Contains("[StartupHandler]: [Info]:[Started " + marker + "]", log);
            Assert.Contains("[Message        ]:Failed " + marker, log);
        }
    }
}
