/*
 * Registers the option window with WindowManager when it is built and unregisters it on close. It
 * keeps a PopupViewModel as its DataContext and initializes that model once the window has loaded.
 * It also blocks Alt+F4. RegionModel is a bindable record whose setters always raise change
 * notification, even when the value is the same.
 */
using Launcher;

namespace Mir4Launcher
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for PopupOption.xaml
    /// </summary>
    public partial class PopupOption : Window
    {
        #region Constructor / Destructor
        public PopupOption()
        {
            // Registration happens before InitializeComponent, so the manager holds the window
            // before any XAML event can fire.
            WindowManager.Instance.AddWindow(WindowManager.EWindowType.PopupOption, this);

            InitializeComponent();

            // Stored as DataContext, so the XAML bindings resolve against this model.
            ViewModel = new PopupViewModel(this);
        }

        protected override void OnClosed(EventArgs e)
        {
            WindowManager.Instance.RemoveWindow(WindowManager.EWindowType.PopupOption);
        }
        #endregion

        #region ViewModel
        /// <summary>
        /// PopupViewModel 을 나타냅니다.
        /// </summary>
        public PopupViewModel ViewModel
        {
            // Reads null if DataContext later holds something other than a PopupViewModel.
            get => this.DataContext as PopupViewModel;
            set => this.DataContext = value;
        }
        #endregion

        #region Event Handler

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires after the constructor, so ViewModel is already set here.
            this.ViewModel.InitViewModel();
        }
        #endregion

        #region Method

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Alt+F4 arrives as Key.System with the real key in SystemKey; marking the event
            // handled stops that shortcut from closing the window.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Depends on ViewModel, which the constructor sets.
        /// </summary>
        public void SetRegionFont(string path)
        {
            ViewModel.UpdateFontFamily(path);
        }
        #endregion
    }

    public class RegionModel : ObservableModel
    {
        private string _Name;
        private string _GroupName;
        private int _Parameter;
        private bool _SelectRegion;
        public RegionModel()
        {
        }

        public string Name
        {
            get => _Name;
            set
            {
                _Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string GroupName
        {
            get => _GroupName;
            set
            {
                _GroupName = value;
                OnPropertyChanged(nameof(GroupName));
            }
        }

        public int Parameter
        {
            get => _Parameter;
            set
            {
                _Parameter = value;
                OnPropertyChanged(nameof(Parameter));
            }
        }

        public bool SelectRegion
        {
            get => _SelectRegion;
            set
            {
                _SelectRegion = value;
                OnPropertyChanged(nameof(SelectRegion));
            }
        }
    }
}
