namespace Mir4Launcher.Main
{
    /// <summary>
    /// The steps of the update check, in order.
    /// </summary>
    public enum LauncherStatus
    {
        Ready,
        VersionCheck,
        CompareFile,
        DownloadFile,
        FileOrganize,
        Finish
    }
}
