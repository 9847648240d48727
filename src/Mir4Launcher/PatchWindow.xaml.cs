/*
 * Code-behind for the patch window, which shows localized status text and a loading image through
 * a PatchViewModel held as DataContext. The bindable TextFromBinding property passes a server URL
 * into the view model. Status changes and font changes both recompute the status text from App's
 * launcher status.
 */
using System.Windows;
using Mir4Launcher.Util;

namespace Mir4Launcher
{
    public partial class PatchWindow
    {
        public PatchWindow()
        {
            WindowManager.Instance.AddWindow(WindowManager.EWindowType.Patch, this);
            InitializeComponent();
            ViewModel = new PatchViewModel(this);
        }

        /// <summary>
        /// Defaults to null with a change callback. The callback runs only when the value actually
        /// changes, so the default itself is never pushed to ServerURL.
        /// </summary>
        public static readonly DependencyProperty TextFromBindingProperty =
            DependencyProperty.Register("TextFromBinding", typeof(string),
                typeof(PatchWindow), new FrameworkPropertyMetadata(null, OnTextBindingChanged));

        public PatchViewModel ViewModel
        {
            get
            {
                return (PatchViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public string TextFromBinding
        {
            get { return (string)GetValue(TextFromBindingProperty); }
            set { SetValue(TextFromBindingProperty, value); }
        }

        /// <summary>
        /// The 'as' cast turns a cleared or non-string value into null.
        /// </summary>
        private static void OnTextBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PatchWindow)d).ViewModel.ServerURL = e.NewValue as string;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.InitViewModel();
        }

        public void StartUpdate(int iLastVersion)
        {
            ViewModel.StartUpdate(iLastVersion);
        }

        /// <summary>
        /// The loading image is hidden first, so only INIT, UPDATE and RSLUPDATE show it. DOWNLOAD
        /// and MAIN show text alone, and any other status clears the text. For example, UPDATE sets
        /// the Patch_Updating string and "Visible".
        /// </summary>
        public void UpdatePatchStatus(App.LAUNCHER_STATUS launcherStatus)
        {
            ViewModel.VisibleLoadingImg = "Collapsed";

            switch (launcherStatus)
            {
                case App.LAUNCHER_STATUS.INIT:
                    ViewModel.StrStatus = RegionManager.GetString((int)Resource.Patch_Ready);
                    ViewModel.VisibleLoadingImg = "Visible";
                    break;
                case App.LAUNCHER_STATUS.DOWNLOAD:
                    ViewModel.StrStatus = RegionManager.GetString((int)Resource.Patch_UpdateSoon);
                    break;
                case App.LAUNCHER_STATUS.UPDATE:
                    ViewModel.StrStatus = RegionManager.GetString((int)Resource.Patch_Updating);
                    ViewModel.VisibleLoadingImg = "Visible";
                    break;
                case App.LAUNCHER_STATUS.RSLUPDATE:
                    ViewModel.StrStatus = RegionManager.GetString((int)Resource.Patch_CheckResolution);
                    ViewModel.VisibleLoadingImg = "Visible";
                    break;
                case App.LAUNCHER_STATUS.MAIN:
                    ViewModel.StrStatus = RegionManager.GetString((int)Resource.Patch_Completed);
                    break;
                default:
                    ViewModel.StrStatus = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Recomputing the status after the font change fetches its text again through
        /// RegionManager.
        /// </summary>
        public void SetRegionFont(string path)
        {
            ViewModel.UpdateFontFamily(path);
            UpdatePatchStatus(App.LauncherStatus);
        }
    }
}
