/*
 * Appends lines to Launcher.log in the launcher's folder, each prefixed with the local time to the
 * second. The lock keeps lines from callers on different threads, such as the background image
 * download, from interleaving.
 */
using System;
using System.IO;

namespace Mir4Launcher.Main
{
    /// <summary>
    /// Appends timestamped lines to Launcher.log in the launcher's folder.
    /// </summary>
    public static class PrintLog
    {
        private static readonly object _Lock = new object();

        public static void WRITE_LOG(string strLog)
        {
            lock (_Lock)
            {
                File.AppendAllText(Path.Combine(ProcessManager.GetLauncherInstallPath(), "Launcher.log"),
                    $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {strLog}{Environment.NewLine}");
            }
        }

        public static void ExceptionLog(Exception ex, string strPosition, string strDetail)
        {
            WRITE_LOG($"{strPosition} {strDetail} {ex}");
        }
    }
}
