using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using Cyrenex.Apps.CamlBuilder.Properties;

namespace Cyrenex.Apps.CamlBuilder.Model
{
    /// <summary>
    /// A singleton logger class that can be used across the application to log messages including errors
    /// To log to file simply use
    ///     Logger.Instance.Log(LogMessageType.Info, "message", exception);
    /// </summary>
    public sealed class Logger : IDisposable
    {
        // Singleton implementation
        private static Logger instance = null;
        /// <summary>
        /// This listener is the one removed on Dispose, and so on rollover. Close leaves it
        /// registered in Trace.Listeners.
        /// </summary>
        private TextWriterTraceListener writer = null;
        private int errorCount = 0;
        /// <summary>
        /// The value is static so the Instance getter can test for rollover without first creating
        /// an instance. Each constructor run resets it.
        /// </summary>
        private static int logDaysInOneFile = 1;

        /// <summary>
        /// Returns the current error count
        /// </summary>
        public int ErrorCount { get { return errorCount; } }

        /// <summary>
        /// Returns the Log Folder Path
        /// </summary>
        public string LogFolderPath
        {
            get
            {
                string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(userProfile, "Cyrenex");
            }
        }

        /// <summary>
        /// The last time the log created or the logging was initiated
        /// </summary>
        public DateTime LastLoggingInitiated{ get; set; }

        /// <summary>
        /// Private Constructor for the Singleton Logger, to ensure that this can not be directly instantiated
        /// </summary>
        Logger()
        {
            DateTime lastCreatedFileTimestamp = DateTime.MinValue;
            // If the resource value fails to parse, TryParse leaves this at 0, the folder is not
            // scanned, and today is used as the file date.
            logDaysInOneFile = 1;

            // Get the Log Days In One File
            if (Int32.TryParse(Resources.Log_DaysInOneFile, out logDaysInOneFile))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(LogFolderPath);
                if (!directoryInfo.Exists)
                    directoryInfo.Create();

                // The day of the newest creation time of any file in the folder marks the current
                // log period. Files of every name count, not only logs.
                FileInfo[] files = directoryInfo.GetFiles();
                foreach (FileInfo fileInfo in files)
                {
                    if (lastCreatedFileTimestamp < fileInfo.CreationTime)
                    {
                        lastCreatedFileTimestamp = fileInfo.CreationTime.Date;
                    }
                }
            }

            // Check for the date of the last log file created in the folder
            if (lastCreatedFileTimestamp == DateTime.MinValue)
            {
                lastCreatedFileTimestamp = DateTime.Today;
            }
            else if (lastCreatedFileTimestamp.AddDays(logDaysInOneFile) <= DateTime.Today)
            {
                lastCreatedFileTimestamp = DateTime.Today;
            }
            // The Instance getter compares this value against today to decide when to start a new
            // file.
            this.LastLoggingInitiated = lastCreatedFileTimestamp;

            // Create and add the listener to write log data to a text file
            writer = new TextWriterTraceListener(string.Format("{0}/{1}_{2}.log", this.LogFolderPath, Resources.Log_FileName, lastCreatedFileTimestamp.ToString("MMddyyyy")));
            Trace.Listeners.Add(writer);
            // The blank line and the banner separate this session from earlier writes to the same
            // file.
            Trace.WriteLine("\r\n");
            Trace.WriteLine(string.Format("=============[[ Logging Instance started: {0} ]]==========", DateTime.Now));
            Trace.Flush();
        }

        /// <summary>
        /// Returns the Current Singleton instance of the Logger
        /// </summary>
        public static Logger Instance
        {
            get
            {
                // Lazy creation with no locking. Each access also checks whether the current log
                // period has ended.
                if (instance == null)
                    instance = new Logger();
                else if (instance.LastLoggingInitiated.AddDays(logDaysInOneFile) <= DateTime.Today)
                {
                    // Dispose removes and closes this logger's listener before the replacement
                    // logger adds its own.
                    instance.Dispose();
                    instance = new Logger();
                }

                return instance;
            }
        }

        /// <summary>
        /// Generic Log Method
        /// </summary>
        /// <param name="messageType">The Message Type - Error, Warning, Exception, Information</param>
        /// <param name="exception">The exception</param>
        public void Log(LogMessageType messageType, Exception exception)
        {
            Log(messageType, null, exception);
        }

        /// <summary>
        /// Generic Log Method
        /// </summary>
        /// <param name="messageType">The Message Type - Error, Warning, Exception, Information</param>
        /// <param name="message">The log message</param>
        /// <param name="exception">The exception</param>
        public void Log(LogMessageType messageType, string message, Exception exception)
        {
            // Only Error messages count toward ErrorCount. This overload is the only one that
            // increments it.
            if (messageType == LogMessageType.Error)
                errorCount++;

            // Format the log data
            StringBuilder logString = new StringBuilder();
            logString.Append("[");
            logString.Append(DateTime.Now.ToString());

            logString.Append("]: [");
            logString.Append(messageType.ToString());

            // The message bracket is written only when the message is non-empty, so the type
            // bracket is then closed by the final "]".
            if (!string.IsNullOrEmpty(message))
            {
                logString.Append("]:[");
                logString.Append(message);
            }

            if (exception != null)
            {
                // LogException starts by closing the open bracket and leaves the stack-trace
                // bracket open for the closing "]" below.
                LogException(logString, exception);
            }
            logString.Append("]\r\n\r\n");

            // Write the log data
            Trace.WriteLine(logString.ToString());
            Trace.Flush();

            // Every entry is also echoed to the console, alongside the trace listeners.
            Console.WriteLine(logString.ToString());
        }

        /// <summary>
        /// Generic Log Method
        /// </summary>
        /// <param name="messageType">The Message Type - Error, Warning, Exception, Information</param>
        /// <param name="message">The log message</param>
        /// <param name="methodName">The name of the calling method</param>
        public void Log(LogMessageType messageType, string message, string methodName)
        {
            // Format the log data
            StringBuilder logString = new StringBuilder();
            logString.Append("[");
            logString.Append(DateTime.Now.ToString());
            logString.Append("]: [");

            logString.Append(methodName);
            logString.Append("]: [");
            logString.Append(messageType.ToString());

            if (!string.IsNullOrEmpty(message))
            {
                logString.Append("]:[");
                logString.Append(message);
            }
            logString.Append("]");

            // Write the log data
            Trace.WriteLine(logString.ToString());
            Trace.Flush();
            Console.WriteLine(logString.ToString());
        }

        /// <summary>
        /// Recursive method to build the exception information
        /// </summary>
        /// <param name="logString"></param>
        /// <param name="exception"></param>
        private void LogException(StringBuilder logString, Exception exception)
        {
            if (exception != null)
            {
                logString.Append("]\r\n[Message        ]:");
                logString.Append(exception.Message);
                logString.Append("\r\n[HelpLink       ]:");
                logString.Append(exception.HelpLink);
                logString.Append("\r\n[Inner Exception]:");
                logString.Append(exception.InnerException != null ?
                                            exception.InnerException.Message : string.Empty);
                logString.Append("\r\n[Source         ]:");
                logString.Append(exception.Source);
                logString.Append("\r\n[Target Site    ]:");
                logString.Append(exception.TargetSite != null ?
                                        exception.TargetSite.Name : string.Empty);
                logString.Append("\r\n[Stack Trace    ]:[");
                logString.Append(exception.StackTrace);
                if (exception.InnerException != null)
                {
                    logString.Append("]\r\n[Inner Exception Details");
                    LogException(logString, exception.InnerException);
                }
            }
        }

        /// <summary>
        /// Implementation of IDisposable
        /// </summary>
        public void Dispose()
        {
            // The listener is removed before closing it, so later Trace calls no longer reach the
            // closed writer.
            Trace.Listeners.Remove(writer);
            writer.Close();
        }

        /// <summary>
        /// Closes the Trace and the log file
        /// </summary>
        public void Close()
        {
            Trace.Close();
        }
    }
}
