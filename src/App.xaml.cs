/*
 * Prepares the application at startup by logging, applying a light Elysium theme, logging
 * unhandled UI exceptions and setting a MM/dd/yyyy short date format, and keeps one shared
 * Connection that AssignConnection fills.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Elysium;
using Cyrenex.Apps.CamlBuilder.Model;

namespace Cyrenex.Apps.CamlBuilder
{
    public partial class App
    {
        /// <summary>
        /// Null until AssignConnection first runs.
        /// </summary>
        public static Connection Connection;

        private void StartupHandler(object sender, StartupEventArgs e)
        {
            Logger.Instance.Log(LogMessageType.Info, "Application started!", "StartupHandler");
            Manager.Apply(this, Theme.Light, AccentBrushes.Blue, Brushes.White);
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            // Starts from the current culture's name, so only the short date pattern and separator
            // change for this thread.
            var enUS = new System.Globalization.CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
            enUS.DateTimeFormat.ShortDatePattern = "MM/dd/yyyy";
            enUS.DateTimeFormat.DateSeparator = @"/";
            Thread.CurrentThread.CurrentCulture = enUS;
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Instance.Log(LogMessageType.Error, e.Exception);
        }

        public static void AssignConnection(Connection con)
        {
            // The first call creates an instance owned here, and later calls reuse it, so code
            // holding App.Connection sees each update.
            if (Connection == null)
            {
                var c = new Connection();
                c.ShallowCopy(con);
                Connection = c;
            }
            else
            {
                Connection.ShallowCopy(con);
            }
        }
    }
}
