/*
 * Keeps launcher-wide state and actions: a status whose setter refreshes the main window, a
 * startup handler that opens that window, a process exit and a stored client version.
 */
using Mir4Launcher.Properties;
using System;
using System.Windows;

namespace Mir4Launcher
{
    public enum GraphicEngine
    {
        DirectX = 0,
        Opengl = 1
    }

    public partial class App : Application
    {
        public enum LAUNCHER_STATUS
        {
            INIT,
            DOWNLOAD,
            UPDATE,
            RSLUPDATE,
            MAIN
        }

        private static LAUNCHER_STATUS _launcherStatus = LAUNCHER_STATUS.INIT;

        /// <summary>
        /// Every change is shown at once by the main window's UpdateStatus.
        /// </summary>
        public static LAUNCHER_STATUS LauncherStatus
        {
            get => _launcherStatus;
            set
            {
                _launcherStatus = value;
                (WindowManager.Instance.GetWindow(WindowManager.EWindowType.Main) as MainWindow)?.UpdateStatus();
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            new MainWindow().Show();
        }

        public static void OnLauncherClose()
        {
            // Ends the whole process with exit code 0.
            Environment.Exit(0);
        }

        public static void SetClientVersion(int version)
        {
            Settings.Default.ClientVersion = version;
            // Without Save the new version would only last for this run.
            Settings.Default.Save();
        }
    }
}
