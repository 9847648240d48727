/*
 * Drives the launcher's main screen. It exposes bindable button, text, background-image and
 * community-link state, and turns a game-button click into a version check followed by a client
 * start. InitViewModel runs setup in this order: button state, cached and then downloaded
 * backgrounds, the 250 ms polling timer with client-exit handlers, and finally strings and the
 * community list. The timer and LauncherStatus act as a small state machine: Ready triggers
 * VersionCheck, and Finish freezes the buttons through _UpdateCheckFinished and stops the timer. A
 * game start or a client exit clears that flag and restarts the timer, so Init_Version must have
 * created the timer before either happens.
 */
using Mir4Launcher;
using Mir4Launcher.Main;
using Mir4Launcher.PopupMessage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using static Mir4Launcher.Main.ProcessManager;
using static Mir4Launcher.Main.WebBrowserHelper;

namespace Launcher
{
    public sealed partial class MainViewModel : PopupViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Paths of the files found in the cache folder by the last LoadCacheImage call.
        /// </summary>
        private List<string> bgLocalImageList = new List<string>();
        private bool _btnVisibleClientFirst = false;
        private bool _btnVisibleClientSecond = false;
        private bool _btnVisibleClientUpdate = false;
        private bool _btnEnableFirst = true;
        private bool _btnEnableSecond = true;
        private bool _btnEnableUpdate = true;
        private string _strUpdate;
        private string _strFirstClient;
        private string _strSecondClient;
        private string _strBtnCommunity;
        private string _strBtnOption;
        private string _strFontPath;
        private ObservableCollection<BitmapImage> _bGImageList;
        private ObservableCollection<CommunityData> _communityList;
        private CommunityData _selectSlot;
        private bool _communityPopupOpen;
        /// <summary>
        /// While true, UpdateButtonState returns at once and the buttons keep their last state;
        /// FolderUpdateTick sets it on Finish, and StartGameRun, OnClientFinished and InitViewModel
        /// clear it.
        /// </summary>
        private bool _UpdateCheckFinished = false;
        /// <summary>
        /// Start gate cleared by StartGameRun and set again only when a poll tick sees Finish.
        /// </summary>
        private bool _canStartGame = true;
        private int _retryCount = 0;
        private string _gameRunIndex = string.Empty;
        /// <summary>
        /// Polling timer created by Init_Version; it drives the version check and button refresh,
        /// and stops itself once the status reaches Finish.
        /// </summary>
        private DispatcherTimer _FolderUpdate = null;

        public MainViewModel(ContentControl rootWin) : base(rootWin)
        {
            _bGImageList = new ObservableCollection<BitmapImage>();
            // Any add, remove or clear inside the collection re-raises PropertyChanged for the
            // whole BGImageList property, and the CommunityList handler does the same.
            _bGImageList.CollectionChanged += BGImageList_CollectionChanged;

            CommunityList = new ObservableCollection<CommunityData>();
            CommunityList.CollectionChanged += CommunityList_CollectionChanged;

            BtnGame = new RelayCommand(OnBtnGameClick);
            BtnWebLink = new RelayCommand(OnBtnWebLinkClick);

            PopupClosed = new RelayCommand(e => CommunityPopupOpen = false);
        }

        #region "[Init]
        public void Init_Bg()
        {
            // Cached images from the previous run are shown first; the callback then replaces them
            // all with the downloaded list and writes each image back to the cache through
            // BGImageList_Add.
            LoadCacheImage();
            ImageDownloader.Instance.UpdateBgImageList(
                imageList =>
                {
                    BGImageList_Clear();

                    foreach (var img in imageList)
                        BGImageList_Add(img);
                });
        }
        #endregion [Init]
        #region Implementation for Image
        public static BitmapImage LoadImage(byte[] imageData)
        {
            // Null or empty data returns the shared EmptyBitmap instead of decoding.
            if (imageData == null || imageData.Length == 0)
                return ImageResources.EmptyBitmap;
            var image = new BitmapImage();
            using (var mem = new MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                // OnLoad makes EndInit read the whole stream into the image, so disposing the
                // MemoryStream at the end of the using block leaves the bitmap intact;
                // IgnoreImageCache stops a cached copy from being reused.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            // Freezing makes the bitmap read-only, so other threads can read it.
            image.Freeze();
            return image;
        }
        public void SaveImage(BitmapImage image, string localFilePath)
        {
            // The path needs at least one backslash because the second-to-last segment is read.
            // For a\b\c.png the segments are a, b and c.png, which gives the file name c.png.
            // These lines run outside the try block.
            var parse = localFilePath.Split('\\');
            var fileName = parse[parse.Length - 1];
            var fileFolder = parse[parse.Length - 2];
            var saveFolder = ProcessManager.GetLauncherInstallPath() + Mir4Launcher.Properties.Settings.Default.TemporaryFolderPath;
            // The image is stored in the flat cache folder under its file name only, and
            // LoadCacheImage reads this same folder back.
            var saveFull = System.IO.Path.Combine(saveFolder, fileName);

            try
            {
                if (!Directory.Exists(saveFolder))
                    Directory.CreateDirectory(saveFolder);
                if (File.Exists(saveFull))
                {
                    // An existing file is replaced only if WaitFileUnLock reports it free;
                    // otherwise the method returns without saving and the image stays in memory
                    // only.
                    var isDeletable = ProcessManager.WaitFileUnLock(saveFull);
                    if (isDeletable)
                        File.Delete(saveFull);
                    else
                        return;
                }
                // The image is always re-encoded as PNG, whatever its source format, while the
                // file keeps the name taken from the path.
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));

                using (var fileStream = new FileStream(saveFull, FileMode.Create))
                {
                    encoder.Save(fileStream);
                }
            }
            catch (Exception ex)
            {
                PrintLog.ExceptionLog(ex, "MainViewModel.SaveImage()", saveFull);
                // Any IO or encoding error is logged and shown in a popup that is given
                // LauncherClose as its callback.
                ShowCommonPopup(ex.Message, PopupCommon.ButtonType.Ok, null, LauncherClose);
            }
        }
        public void LoadCacheImage()
        {
            var cacheFolder = ProcessManager.GetLauncherInstallPath() + Mir4Launcher.Properties.Settings.Default.TemporaryFolderPath;
            if (!Directory.Exists(cacheFolder))
                return;

            // Every file in the folder is loaded, whatever its extension, and the path list is
            // replaced rather than appended to.
            bgLocalImageList = new List<string>(Directory.GetFiles(cacheFolder));
            foreach (var localFile in bgLocalImageList)
                BGImageList.Add(LoadImage(File.ReadAllBytes(localFile)));
        }

        public void BGImageList_Clear()
        {
            BGImageList.Clear();
        }

        public void BGImageList_Add((BitmapImage Image, string Path) img)
        {
            BGImageList.Add(img.Image);
            // Showing and caching go together here: each image added to the list is also written
            // to disk.
            SaveImage(img.Image, img.Path);
        }
        #endregion Implementation for Image
        #region "[Bind]
        public ICommand BtnGame { get; set; }
        public ICommand BtnWebLink { get; set; }

        public bool BtnVisibleClientFirst
        {
            get => _btnVisibleClientFirst;
            set { _btnVisibleClientFirst = value; OnPropertyChanged(nameof(BtnVisibleClientFirst)); }
        }

        public bool BtnVisibleClientSecond
        {
            get => _btnVisibleClientSecond;
            set { _btnVisibleClientSecond = value; OnPropertyChanged(nameof(BtnVisibleClientSecond)); }
        }

        public bool BtnVisibleClientUpdate
        {
            get => _btnVisibleClientUpdate;
            set { _btnVisibleClientUpdate = value; OnPropertyChanged(nameof(BtnVisibleClientUpdate)); }
        }


        public bool BtnEnableFirst
        {
            get => _btnEnableFirst;
            set { _btnEnableFirst = value; OnPropertyChanged(nameof(BtnEnableFirst)); }
        }

        public bool BtnEnableSecond
        {
            get => _btnEnableSecond;
            set { _btnEnableSecond = value; OnPropertyChanged(nameof(BtnEnableSecond)); }
        }

        public bool BtnEnableUpdate
        {
            get => _btnEnableUpdate;
            set { _btnEnableUpdate = value; OnPropertyChanged(nameof(BtnEnableUpdate)); }
        }
        public string StrUpdate
        {
            get => _strUpdate;
            set
            {
                _strUpdate = value;
                OnPropertyChanged(nameof(StrUpdate));
            }
        }
        public string StrFirstClient
        {
            get => _strFirstClient;
            set
            {
                _strFirstClient = value;
                OnPropertyChanged(nameof(StrFirstClient));
            }
        }
        public string StrSecondClient
        {
            get => _strSecondClient;
            set
            {
                _strSecondClient = value;
                OnPropertyChanged(nameof(StrSecondClient));
            }
        }
        public string StrBtnCommunity
        {
            get => _strBtnCommunity;
            set
            {
                _strBtnCommunity = value;
                OnPropertyChanged(nameof(StrBtnCommunity));
            }
        }
        public string StrBtnOption
        {
            get => _strBtnOption;
            set
            {
                _strBtnOption = value;
                OnPropertyChanged(nameof(StrBtnOption));
            }
        }
        public string StrRegionFont
        {
            get => _strFontPath;
            set
            {
                _strFontPath = value;
                OnPropertyChanged(nameof(StrRegionFont));
            }
        }
        public ObservableCollection<BitmapImage> BGImageList
        {
            get { return _bGImageList; }
            set
            {
                _bGImageList = value;
                OnPropertyChanged(nameof(BGImageList));
            }
        }
        public ObservableCollection<CommunityData> CommunityList
        {
            get { return _communityList; }
            set
            {
                _communityList = value;
                OnPropertyChanged(nameof(CommunityList));
            }
        }

        public CommunityData SelectSlot
        {
            get { return _selectSlot; }
            set
            {
                _selectSlot = value;
                OnPropertyChanged(nameof(SelectSlot));
            }
        }
        public ICommand PopupClosed { get; set; }

        public bool CommunityPopupOpen
        {
            get
            {
                return _communityPopupOpen;
            }
            set
            {
                _communityPopupOpen = value;
                OnPropertyChanged(nameof(CommunityPopupOpen));
            }
        }
        #endregion [Bind]
        #region "[Event]
        public override void InitViewModel()
        {
            // LauncherStatus is still Ready on first use, so this shows the Update button before
            // the timer's first tick.
            UpdateButtonState(LauncherStatus);
            Init_Bg();
            Init_Version();

            // Cleared after setup so that the following UpdateFontFamily call and the first timer
            // tick can still change the buttons.
            _UpdateCheckFinished = false;
            UpdateFontFamily(FontManager.NowFontPath());
        }

        public override void InitString()
        {
            StrFirstClient = BtnString.GetString("RunClient1");
            StrSecondClient = BtnString.GetString("RunClient2");
            StrBtnCommunity = BtnString.GetString("BtnCommunity");
            StrBtnOption = BtnString.GetString("BtnOption");
        }

        public override void UpdateFontFamily(string strFontPath)
        {
            base.UpdateFontFamily(strFontPath);
            InitString();
            UpdateButtonState(LauncherStatus);

            // The list is rebuilt on each font change so that entry names, URLs and fonts follow
            // the current strings; Clear plus four Adds raise five CollectionChanged events and as
            // many PropertyChanged notifications.
            CommunityList.Clear();
            CommunityList.Add(new CommunityData()
            {
                Name = BtnString.GetString("BtnClient_YellowOCommerce"),
                TargetFont = strFontPath,
                URL = BtnString.GetString("BtnClient_YellowOCommerce_URL"),
                WebBtnClick = new RelayCommand(OnWebBtnClick),
                Tag = CommunityType.YellowO_Commerce
            });
            CommunityList.Add(new CommunityData()
            {
                Name = BtnString.GetString("BtnClient_RoyalMIR"),
                TargetFont = strFontPath,
                Tag = CommunityType.RoyalMIR,
                URL = BtnString.GetString("BtnClient_RoyalMIR_URL"),
                WebBtnClick = new RelayCommand(OnWebBtnClick),
            });
            CommunityList.Add(new CommunityData()
            {
                Name = BtnString.GetString("BtnClient_Pain"),
                TargetFont = strFontPath,
                Tag = CommunityType.BeeZZang_Pain,
                URL = BtnString.GetString("BtnClient_Pain_URL"),
                WebBtnClick = new RelayCommand(OnWebBtnClick),
            });
            CommunityList.Add(new CommunityData()
            {
                Name = BtnString.GetString("BtnClient_YellowOAcademy"),
                TargetFont = strFontPath,
                Tag = CommunityType.YellowO_Academy,
                URL = BtnString.GetString("BtnClient_YellowOAcademy_URL"),
                WebBtnClick = new RelayCommand(OnWebBtnClick),
            });
        }

        public void UpdateButtonState(LauncherStatus launcherStatus)
        {
            // Once a Finish tick has set the flag, calls here change nothing, including the ones
            // made from UpdateFontFamily.
            if (_UpdateCheckFinished)
                return;

            // Visibility is reset first so that only one group shows: both client buttons on
            // Finish, and only the Update button on any other status. For example, CompareFile
            // gives a visible, disabled Update button with the text UpdateState_1.
            BtnVisibleClientFirst = false;
            BtnVisibleClientSecond = false;
            BtnVisibleClientUpdate = false;

            if (launcherStatus == LauncherStatus.Finish)
            {
                BtnVisibleClientFirst = true;
                BtnVisibleClientSecond = true;
            }
            else
                BtnVisibleClientUpdate = true;

            switch (launcherStatus)
            {
                case LauncherStatus.CompareFile:
                    StrUpdate = BtnString.GetString("UpdateState_1");
                    BtnEnableUpdate = false;
                    break;
                case LauncherStatus.DownloadFile:
                    StrUpdate = BtnString.GetString("UpdateState_2");
                    BtnEnableUpdate = false;
                    break;

                case LauncherStatus.FileOrganize:
                    StrUpdate = BtnString.GetString("UpdateState_3");
                    BtnEnableUpdate = false;
                    break;

                // VersionCheck only disables Update and leaves StrUpdate as it was; Ready matches
                // no case and changes no enable flag or text.
                case LauncherStatus.VersionCheck:
                    BtnEnableUpdate = false;
                    break;

                case LauncherStatus.Finish:
                    // Each client button is enabled only while its slot, 0 or 1, has no running
                    // process.
                    BtnEnableFirst = !IsClientRun(0);
                    BtnEnableSecond = !IsClientRun(1);
                    break;
            }
        }

        private void OnBtnGameClick(object obj)
        {
            // Convert.ToInt32 accepts the command parameter as a number or a numeric string, so
            // "1" selects slot 1; a null parameter becomes 0.
            StartGameRun(Convert.ToInt32(obj));
        }

        private void OnBtnWebLinkClick(object obj)
        {
            CommunityPopupOpen = true;
        }

        private void OnWebBtnClick(object obj)
        {
            // The as cast gives null for any other parameter type; OpenCommunity then does
            // nothing, but the popup still closes.
            OpenCommunity(obj as CommunityData);
            CommunityPopupOpen = false;
        }

        private void BGImageList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnPropertyChanged(nameof(BGImageList));

        private void CommunityList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnPropertyChanged(nameof(CommunityList));
        #endregion
        #region "[Custom]

        public void OpenCommunity(CommunityData targetModel)
        {
            if (targetModel == null)
                return;
            OnWebLink(targetModel.URL);
        }

        public void StartGameRun(int iRunIndex)
        {
            try
            {
                // Further clicks are ignored until a poll tick sees Finish and sets the gate
                // again.
                if (_canStartGame)
                {
                    _canStartGame = false;
                    _UpdateCheckFinished = false;
                    // Setting VersionCheck rather than Ready keeps FolderUpdateTick from running
                    // its own VersionCheck, so the restarted ticks only redraw the buttons and
                    // show Update as disabled.
                    LauncherStatus = LauncherStatus.VersionCheck;
                    _FolderUpdate.Start();

                    {
                        // A new DispatcherTimer has a zero interval, so the tick runs on a later
                        // dispatcher pass and the status change above can reach the view before
                        // the blocking VersionCheck. Because the tick stops the timer first, the
                        // check and the launch run once.
                        var timer = new DispatcherTimer();
                        timer.Tick += (s, e) =>
                        {
                            timer.Stop();

                            VersionCheck();

                            _gameRunIndex = iRunIndex.ToString();
                            // The client starts only after VersionCheck returns; the next poll
                            // tick then sees Finish and disables the started client's button.
                            RunClient(iRunIndex);
                        };
                        timer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                PrintLog.ExceptionLog(ex, "MainViewModel.StartGameRun()", "");
                ShowCommonPopup(ex.Message, PopupCommon.ButtonType.Ok, null, LauncherClose);
            }
        }
        #endregion
        #region "[Game Update]

        /// <summary>
        /// Version number read from the server by the last VersionCheck; it stays 0 until then.
        /// </summary>
        public int LastUpdateVersion { get; set; } = 0;
        public LauncherStatus LauncherStatus { get; set; } = LauncherStatus.Ready;

        public void Init_Version()
        {
            // A new timer is created on each call; its first tick, about 250 ms later, sees Ready
            // and runs the first VersionCheck.
            _FolderUpdate = new DispatcherTimer();
            _FolderUpdate.Interval = TimeSpan.FromMilliseconds(250);
            _FolderUpdate.Tick += FolderUpdateTick;
            _FolderUpdate.Start();

            LauncherStatus = LauncherStatus.Ready;

            // The exit handlers for slots 0 and 1 both go to OnClientFinished, which lets the
            // buttons update again.
            ProcessManager.SetProcessExitedEvent(0, new EventHandler(OnClientFinished));
            PrintLog.WRITE_LOG("RunClient(0)");


            ProcessManager.SetProcessExitedEvent(1, new EventHandler(OnClientFinished));
            PrintLog.WRITE_LOG("RunClient(1)");
        }

        /// <summary>
        /// Asks the patch server for the latest client version and, when the installed one is
        /// older, has the patch view download it. MAIN makes the main window record the version.
        /// </summary>
        public void VersionCheck()
        {
            try
            {
                LauncherStatus = LauncherStatus.CompareFile;
                using (var client = new HttpClient())
                {
                    // The relative name is resolved against ServerURL by standard URI rules: with
                    // a trailing slash, version.txt is appended to the base path; without one, it
                    // replaces the last path segment.
                    var versionUri = new Uri(new Uri(Mir4Launcher.Properties.Settings.Default.ServerURL), "version.txt");
                    // GetResult blocks the calling thread until the response arrives. The body
                    // must be an integer once whitespace is trimmed, otherwise int.Parse throws
                    // and the catch below handles it.
                    LastUpdateVersion = int.Parse(client.GetStringAsync(versionUri).GetAwaiter().GetResult().Trim());
                }

                // For example, a server version of 12 against an installed 10 starts an update to
                // 12, while an equal or lower server number skips the download.
                if (LastUpdateVersion > Mir4Launcher.Properties.Settings.Default.ClientVersion)
                {
                    App.LauncherStatus = App.LAUNCHER_STATUS.DOWNLOAD;
                    LauncherStatus = LauncherStatus.DownloadFile;
                    ((PatchWindow)WindowManager.Instance.GetWindow(WindowManager.EWindowType.Patch)).StartUpdate(LastUpdateVersion);
                }

                // Finish is set once StartUpdate returns, or straight away when no update is
                // needed.
                LauncherStatus = LauncherStatus.Finish;
                App.LauncherStatus = App.LAUNCHER_STATUS.MAIN;
            }
            catch (Exception ex)
            {
                // On failure the status stays CompareFile or DownloadFile, so poll ticks keep
                // showing the Update button and never call VersionCheck again, since it runs only
                // on Ready.
                PrintLog.ExceptionLog(ex, "MainViewModel.VersionCheck()", "");
                ShowCommonPopup(ex.Message, PopupCommon.ButtonType.Ok, null, LauncherClose);
            }
        }

        private void FolderUpdateTick(object sender, EventArgs e)
        {
            if (LauncherStatus == LauncherStatus.Ready)
                VersionCheck();

            // The button state is applied before the flag is set below; in the reverse order, the
            // Finish state would never reach the buttons.
            UpdateButtonState(LauncherStatus);

            if (LauncherStatus == LauncherStatus.Finish)
            {
                _UpdateCheckFinished = true;
                _canStartGame = true;
                _FolderUpdate.Stop();
            }
        }

        /// <summary>
        /// Runs on the exited client's thread; back on the UI thread the timer applies the
        /// button state once more, which enables that client's button.
        /// </summary>
        private void OnClientFinished(object sender, EventArgs e)
        {
            // Invoke moves the work onto the UI thread, which owns the timer and the bound
            // properties, and waits until the lambda has run.
            Application.Current.Dispatcher.Invoke(() =>
            {
                _UpdateCheckFinished = false;
                _FolderUpdate.Start();
            });
        }
        #endregion [Game Update]
    }
}
