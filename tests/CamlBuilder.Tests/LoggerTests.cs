/*
 * Checks that the logger rolls over to a new instance once its day has passed, without adding a
 * trace listener, and that both an info line and an exception are written to the file named for
 * that day.
 */
using System;
using System.Diagnostics;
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
            var current = Logger.Instance;
            var listeners = Trace.Listeners.Count;
            // Moving the start back a day makes the next read of Instance build a new logger,
            // while the listener count stays the same.
            current.LastLoggingInitiated = DateTime.Today.AddDays(-1);
            Assert.NotSame(current, Logger.Instance);
            Assert.Equal(listeners, Trace.Listeners.Count);
            Logger.Instance.Log(LogMessageType.Info, "Started " + marker, "StartupHandler");
            Logger.Instance.Log(LogMessageType.Error, new InvalidOperationException("Failed " + marker));

            var logger = Logger.Instance;
            // Disposing before the read lets the file be opened while the test still holds its
            // text.
            logger.Dispose();

            // The file name takes the day in MMddyyyy form from the current logger's
            // LastLoggingInitiated.
            var log = File.ReadAllText(Path.Combine(logger.LogFolderPath, "CamlBuilder_" + logger.LastLoggingInitiated.ToString("MMddyyyy") + ".log"));
            Assert.Contains("[StartupHandler]: [Info]:[Started " + marker + "]", log);
            Assert.Contains("[Message        ]:Failed " + marker, log);
        }
    }
}
