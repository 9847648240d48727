using System.Collections.Generic;
using System.Windows.Controls;

namespace Mir4Launcher
{
    /// <summary>
    /// The open windows and views of the launcher, one per type. PatchWindow is a UserControl,
    /// hence ContentControl rather than Window.
    /// </summary>
    public sealed class WindowManager
    {
        public enum EWindowType
        {
            Main,
            Patch,
            PopupOption
        }

        private static readonly WindowManager _Instance = new WindowManager();
        private readonly Dictionary<EWindowType, ContentControl> _Windows = new Dictionary<EWindowType, ContentControl>();

        public static WindowManager Instance => _Instance;

        public void AddWindow(EWindowType windowType, ContentControl window)
        {
            _Windows[windowType] = window;
        }

        public void RemoveWindow(EWindowType windowType)
        {
            _Windows.Remove(windowType);
        }

        /// <summary>
        /// Null when no window of that type is registered.
        /// </summary>
        public ContentControl GetWindow(EWindowType windowType)
        {
            return _Windows.TryGetValue(windowType, out var window) ? window : null;
        }
    }
}
