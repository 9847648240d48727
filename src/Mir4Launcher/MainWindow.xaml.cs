/*
 * Code-behind for the main launcher window. It registers itself with WindowManager, holds a
 * MainViewModel as DataContext, and forwards status and font changes to that view model and to
 * PatchView.
 */
using Launcher;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Mir4Launcher
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            WindowManager.Instance.AddWindow(WindowManager.EWindowType.Main, this);
            InitializeComponent();
            ViewModel = new MainViewModel(this);
        }

        /// <summary>
        /// The HwndSource exists by this point, so software-only rendering can be set on this
        /// window's target.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
            if (source != null)
                source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;

            base.OnSourceInitialized(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            App.OnLauncherClose();
        }

        /// <summary>
        /// Stored as DataContext so XAML bindings resolve against it. The getter casts, so a
        /// DataContext of any other type throws.
        /// </summary>
        public MainViewModel ViewModel
        {
            get
            {
                return (MainViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.InitViewModel();
        }

        /// <summary>
        /// The patch view reads App.LauncherStatus, while the buttons use the view model's own
        /// LauncherStatus. At MAIN, LastUpdateVersion is recorded as the client version.
        /// </summary>
        public void UpdateStatus()
        {
            PatchView.UpdatePatchStatus(App.LauncherStatus);
            ViewModel.UpdateButtonState(ViewModel.LauncherStatus);

            if (App.LAUNCHER_STATUS.MAIN == App.LauncherStatus)
            {
                App.SetClientVersion(ViewModel.LastUpdateVersion);
            }
        }

        public void SetRegionFont(string path)
        {
            ViewModel.UpdateFontFamily(path);
        }

        private void PatchView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void BtnOption_Click(object sender, RoutedEventArgs e)
        {
            new PopupOption() { Owner = this }.ShowDialog();
        }
    }
}
