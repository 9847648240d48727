/*
 * Shared base for the launcher's view models. InitViewModel rebuilds the bindable region list from
 * RegionManager, one entry per region with the saved region preselected. It then subscribes to
 * each entry's changes and applies the current region's font to the root control. When an entry
 * becomes selected, the handler saves that region and sends the new font to each of the main,
 * patch and option windows that WindowManager has registered. ShowCommonPopup and LauncherClose
 * pass through to PopupCommon and App.
 */
using Mir4Launcher;
using Mir4Launcher.Main;
using Mir4Launcher.PopupMessage;
using Mir4Launcher.Util;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace Launcher
{
    /// <summary>
    /// Base of the launcher's view models: the root control's font, the common popup, closing the
    /// launcher, and the option popup's region list.
    /// </summary>
    public class PopupViewModel : ObservableModel
    {
        private readonly ContentControl _rootWin;
        /// <summary>
        /// Starts empty rather than null, so InitViewModel can Clear it before the first fill.
        /// </summary>
        private ObservableCollection<RegionModel> _regionList = new ObservableCollection<RegionModel>();

        public PopupViewModel(ContentControl rootWin)
        {
            _rootWin = rootWin;
        }

        #region "[Bind]
        public ObservableCollection<RegionModel> RegionList
        {
            get => _regionList;
            set
            {
                _regionList = value;
                // Bindings see adds to the collection through its own events, but a new instance
                // is only picked up through this notification.
                OnPropertyChanged(nameof(RegionList));
            }
        }
        #endregion [Bind]
        #region "[Event]
        public virtual void InitViewModel()
        {
            // Clearing first keeps a repeated call from listing each region twice.
            RegionList.Clear();
            for (int region = 0; region < RegionManager.RegionCount; region++)
            {
                // Parameter is the region index that the handler later saves; with
                // RegionManager.Region at 1, only the second entry starts selected.
                var regionModel = new RegionModel()
                {
                    Name = RegionManager.GetTable(region)["RegionName"],
                    GroupName = "Region",
                    Parameter = region,
                    SelectRegion = region == RegionManager.Region
                };
                // Subscribed after SelectRegion is set in the initializer, so building the list
                // does not itself change the saved region.
                regionModel.PropertyChanged += RegionModel_PropertyChanged;
                RegionList.Add(regionModel);
            }
            UpdateFontFamily(FontManager.NowFontPath());
        }

        public virtual void InitString()
        {
        }

        public virtual void UpdateFontFamily(string strFontPath)
        {
            _rootWin.FontFamily = new FontFamily(strFontPath);
        }

        /// <summary>
        /// A region chosen in the option popup is kept, and every open window takes its strings
        /// and font.
        /// </summary>
        private void RegionModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var regionModel = (RegionModel)sender;
            // Only a change of SelectRegion to true goes on; changes to other properties and to
            // false are ignored.
            if (e.PropertyName != nameof(RegionModel.SelectRegion) || !regionModel.SelectRegion)
                return;

            // Saved before the font is read, because NowFontPath reads the table of whatever
            // RegionManager.Region now holds.
            RegionManager.Region = regionModel.Parameter;
            var fontPath = FontManager.NowFontPath();
            (WindowManager.Instance.GetWindow(WindowManager.EWindowType.Main) as MainWindow)?.SetRegionFont(fontPath);
            (WindowManager.Instance.GetWindow(WindowManager.EWindowType.Patch) as PatchWindow)?.SetRegionFont(fontPath);
            (WindowManager.Instance.GetWindow(WindowManager.EWindowType.PopupOption) as PopupOption)?.SetRegionFont(fontPath);
        }
        #endregion [Event]
        #region "[Custom]
        /// <summary>
        /// Shows the message and runs okAction when the popup is closed with OK, else cancelAction.
        /// </summary>
        public void ShowCommonPopup(string strMessage, PopupCommon.ButtonType buttonType, Action cancelAction, Action okAction)
        {
            if (PopupCommon.Show(strMessage, buttonType))
                okAction?.Invoke();
            else
                cancelAction?.Invoke();
        }

        public void LauncherClose()
        {
            App.OnLauncherClose();
        }
        #endregion [Custom]
    }
}
