using Mir4Launcher.Util;

namespace Mir4Launcher.Main
{
    /// <summary>
    /// The current region's strings, by key.
    /// </summary>
    public static class BtnString
    {
        public static string GetString(string key)
        {
            return RegionManager.GetString(key);
        }
    }

    public static class FontManager
    {
        /// <summary>
        /// The current region's font family.
        /// </summary>
        public static string NowFontPath()
        {
            return RegionManager.GetString("FontFamily");
        }
    }
}
