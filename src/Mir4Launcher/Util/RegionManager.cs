using Mir4Launcher.Properties;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace Mir4Launcher.Util
{
    /// <summary>
    /// The patch view's strings; RegionManager.GetString(int) takes them as numbers.
    /// </summary>
    public enum Resource
    {
        Patch_Ready,
        Patch_UpdateSoon,
        Patch_Updating,
        Patch_CheckResolution,
        Patch_Completed
    }

    /// <summary>
    /// The current region and its string table. Each region's table is the embedded
    /// Region_N.json, read once.
    /// </summary>
    public static class RegionManager
    {
        public const int RegionCount = 2;
        private static readonly Dictionary<string, string>[] _Tables = new Dictionary<string, string>[RegionCount];

        /// <summary>
        /// Kept in the user settings, so the next start begins in the same region.
        /// </summary>
        public static int Region
        {
            get => Settings.Default.Region;
            set
            {
                Settings.Default.Region = value;
                Settings.Default.Save();
            }
        }

        public static Dictionary<string, string> GetTable(int region)
        {
            if (_Tables[region] == null)
            {
                using (var reader = new StreamReader(typeof(RegionManager).Assembly.GetManifestResourceStream($"Region_{region}.json")))
                    _Tables[region] = JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
            }
            return _Tables[region];
        }

        /// <summary>
        /// A key missing from the table comes back as itself.
        /// </summary>
        public static string GetString(string key)
        {
            return GetTable(Region).TryGetValue(key, out var value) ? value : key;
        }

        public static string GetString(int id)
        {
            return GetString(((Resource)id).ToString());
        }
    }
}
