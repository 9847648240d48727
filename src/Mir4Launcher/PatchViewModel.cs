/*
 * View model of the patch view. InitViewModel shows App.LauncherStatus in the patch window and
 * sets the window's font. StartUpdate sets that status to UPDATE, reads patch_N.json from the
 * address in ServerURL and writes each listed file under the launcher's folder. ServerURL must
 * hold an absolute address before StartUpdate runs.
 */
using Launcher;
using Mir4Launcher.Main;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace Mir4Launcher
{
    public class PatchViewModel : PopupViewModel
    {
        /// <summary>
        /// Kept as a PatchWindow, alongside the base's ContentControl, so that UpdatePatchStatus
        /// can be called.
        /// </summary>
        private readonly PatchWindow _patchWindow;
        private string _serverURL;
        private string _strStatus;
        private string _visibleLoadingImg;

        public PatchViewModel(PatchWindow rootWin) : base(rootWin)
        {
            _patchWindow = rootWin;
        }

        #region "[Bind]
        public string ServerURL
        {
            get => _serverURL;
            set
            {
                _serverURL = value;
                OnPropertyChanged(nameof(ServerURL));
            }
        }
        public string StrStatus
        {
            get => _strStatus;
            set
            {
                _strStatus = value;
                OnPropertyChanged(nameof(StrStatus));
            }
        }
        public string VisibleLoadingImg
        {
            get => _visibleLoadingImg;
            set
            {
                _visibleLoadingImg = value;
                OnPropertyChanged(nameof(VisibleLoadingImg));
            }
        }
        #endregion [Bind]
        #region "[Event]
        /// <summary>
        /// Does not call the base, so the region list stays empty in the patch view.
        /// </summary>
        public override void InitViewModel()
        {
            _patchWindow.UpdatePatchStatus(App.LauncherStatus);
            UpdateFontFamily(FontManager.NowFontPath());
        }
        #endregion [Event]
        #region "[Game Update]
        /// <summary>
        /// Downloads the files that patch_N.json lists to their paths under the launcher's folder.
        /// A failure is thrown to the caller, so the version is not recorded.
        /// </summary>
        public void StartUpdate(int iLastVersion)
        {
            App.LauncherStatus = App.LAUNCHER_STATUS.UPDATE;

            var serverUri = new Uri(ServerURL);
            using (var client = new HttpClient())
            {
                // With iLastVersion 7 this reads patch_7.json relative to ServerURL; a ServerURL
                // without a trailing slash loses its last path segment in the join.
                var targets = JsonConvert.DeserializeObject<List<DownloadTarget>>(
                    client.GetStringAsync(new Uri(serverUri, $"patch_{iLastVersion}.json")).GetAwaiter().GetResult());
                foreach (var target in targets)
                {
                    var localPath = Path.Combine(ProcessManager.GetLauncherInstallPath(), target.Path);
                    // Creates any missing folders for nested paths; Directory.CreateDirectory does
                    // nothing for folders that already exist.
                    Directory.CreateDirectory(Path.GetDirectoryName(localPath));
                    // Replaces any existing file whole; files written before a failure stay on
                    // disk.
                    File.WriteAllBytes(localPath, client.GetByteArrayAsync(new Uri(serverUri, target.URL)).GetAwaiter().GetResult());
                }
            }
        }
        #endregion [Game Update]
    }
}
