using Mir4Launcher.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Mir4Launcher.Main
{
    /// <summary>
    /// The two game clients that the launcher starts, one per index, and the launcher's folder.
    /// </summary>
    public static class ProcessManager
    {
        private const int ClientCount = 2;
        private static readonly Process[] _Clients = new Process[ClientCount];
        private static readonly EventHandler[] _ExitedEvents = new EventHandler[ClientCount];

        /// <summary>
        /// Ends with a directory separator, so a folder name can be appended directly.
        /// </summary>
        public static string GetLauncherInstallPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// True once nothing else holds the file (or it is gone); false after about a second.
        /// </summary>
        public static bool WaitFileUnLock(string path)
        {
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    if (!File.Exists(path))
                        return true;
                    using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                        return true;
                }
                catch (IOException)
                {
                    Thread.Sleep(100);
                }
            }
            return false;
        }

        public static void RunClient(int index)
        {
            var process = new Process();
            process.StartInfo.FileName = Path.Combine(GetLauncherInstallPath(), Settings.Default.ClientFileName);
            process.StartInfo.WorkingDirectory = GetLauncherInstallPath();
            process.EnableRaisingEvents = true;
            process.Exited += _ExitedEvents[index];
            process.Start();
            _Clients[index] = process;
        }

        public static void SetProcessExitedEvent(int index, EventHandler handler)
        {
            _ExitedEvents[index] = handler;
        }

        public static bool IsClientRun(int index)
        {
            return _Clients[index] != null && !_Clients[index].HasExited;
        }
    }

    public static class WebBrowserHelper
    {
        /// <summary>
        /// Opens the address in the default browser.
        /// </summary>
        public static void OnWebLink(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                PrintLog.ExceptionLog(ex, "WebBrowserHelper.OnWebLink()", url);
            }
        }
    }
}
