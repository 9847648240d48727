/*
 * Reads and writes the launcher's per-game settings and a shared client record as JSON files in a
 * launcher folder under the user's local application data. GetSaveFolderPath supplies that folder,
 * and each loader and writer builds its file path from it. Loaders parse the file into an out
 * value, using a fallback for each absent key, and return false only when they catch and log an
 * exception. Writers replace the whole file. All members are static and share no state.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Mir4Launcher.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Mir4Launcher
{
    public class GameInfo
    {
        public GameInfo()
        {
        }

        /// <summary>
        /// Copies five settings into outData as strings, handing MirUtil.GetObject a key and a
        /// fallback. Region falls back to "0", launcher_version and rsl_ratio to "-1", and
        /// dx_version to the text of GraphicEngine.DEFAULT. It is called with an empty JObject when
        /// no settings file exists.
        /// </summary>
        public static void InitGameData(ref GameData outData, JObject obj)
        {
            outData.execname = MirUtil.GetObject(obj, "execname", MirConstant.LAUNCHER_EXEC_NAME);
            outData.region = MirUtil.GetObject(obj, "region", "0");
            outData.launcher_version = MirUtil.GetObject(obj, "launcher_version", "-1");
            outData.dx_version = MirUtil.GetObject(obj, "dx_version", GraphicEngine.DEFAULT.ToString());
            outData.rsl_ratio = MirUtil.GetObject(obj, "rsl_ratio", "-1");
        }

        /// <summary>
        /// Creates the folder if it is absent. On an exception it logs the error and returns
        /// whatever savePath holds. That is empty if the base folder check failed, or the combined
        /// path if only CreateDirectory failed, so the folder may not exist. With an empty result,
        /// Path.Combine in the callers yields the bare file name, which is a path relative to the
        /// working directory.
        /// </summary>
        public static string GetSaveFolderPath()
        {
            string normalPath = string.Empty;
            string savePath = string.Empty;

            try
            {
                normalPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (!Directory.Exists(normalPath))
                    throw new Exception("LocalApplicationData Folder Access Error.");

                savePath = Path.Combine(normalPath, GameConstants.GameLauncherFolderName);
                if (!Directory.Exists(savePath))
                    Directory.CreateDirectory(savePath);
            }
            catch (Exception ex)
            {
                ErrorLog.SaveLog(ex, string.Empty, normalPath);
            }

            return savePath;
        }

        /// <summary>
        /// outData starts with MirData.Init's values. An empty file returns true with just those,
        /// and a missing file gets InitGameData's fallbacks. A read or parse error is logged with
        /// the path and raw text and returns false, leaving outData as filled so far.
        /// </summary>
        public static bool LoadLauncherData(string _gameno, out GameData outData)
        {
            MirData.Init(out outData);

            string strLauncherData = string.Empty;
            string launcherDataPath = string.Empty;
            try
            {
                // Blocks the calling thread for 1.4 seconds, so a call on the UI thread freezes
                // the window for that long.
                Thread.Sleep(1400);
                launcherDataPath = Path.Combine(GetSaveFolderPath(), string.Format(GameConstants.GameLauncherFileNameFormat, _gameno));
                if (File.Exists(launcherDataPath))
                {
                    using (StreamReader sr = new StreamReader(launcherDataPath, Encoding.UTF8))
                    {
                        strLauncherData = sr.ReadToEnd();
                    }
                    if (strLauncherData == "")
                        return true;

                    // Text stored with '#' as quotes holds no double quote, and only there does
                    // every '#' become one; files from WriteGameData use ordinary quotes and keep
                    // any '#' in their values.
                    if (!strLauncherData.Contains('"'))
                        strLauncherData = strLauncherData.Replace('#', '"');
                    JObject jobj = JObject.Parse(strLauncherData);
                    GameInfo.InitGameData(ref outData, jobj);
                    return true;
                }
                else
                {
                    GameInfo.InitGameData(ref outData, new JObject());
                }
            }
            catch (Exception ex)
            {
                ErrorLog.SaveLog(ex, launcherDataPath, strLauncherData);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads the shared client file, which is not per game. A missing file and a caught error
        /// both leave client_version "-1" and both process ids "0", but only the error returns
        /// false. An empty file returns true with the constructor's field values instead.
        /// </summary>
        public static bool LoadClientData(out ClientData outClientData)
        {
            outClientData = new ClientData();

            string strClientData = string.Empty;
            string dataPath = string.Empty;
            try
            {
                Thread.Sleep(1400);
                dataPath = Path.Combine(GetSaveFolderPath(), GameConstants.GameClientFileName);
                if (File.Exists(dataPath))
                {
                    using (StreamReader sr = new StreamReader(dataPath, Encoding.UTF8))
                    {
                        strClientData = sr.ReadToEnd();
                    }
                    if (strClientData == "")
                        return true;

                    // Uses the same '#' rule as the launcher settings loader.
                    if (!strClientData.Contains('"'))
                        strClientData = strClientData.Replace('#', '"');
                    JObject jobj = JObject.Parse(strClientData);
                    outClientData.client_version = MirUtil.GetObject(jobj, "client_version", "-1");
                    outClientData.one_process_id = MirUtil.GetObject(jobj, "one_process_id", "0");
                    outClientData.two_process_id = MirUtil.GetObject(jobj, "two_process_id", "0");

                    return true;
                }
                else
                {
                    outClientData.client_version = "-1";
                    outClientData.one_process_id = "0";
                    outClientData.two_process_id = "0";
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.SaveLog(ex, dataPath, strClientData);
                outClientData.client_version = "-1";
                outClientData.one_process_id = "0";
                outClientData.two_process_id = "0";

                return false;
            }
        }

        /// <summary>
        /// Overwrites the settings file for _gameno, since StreamWriter creates the file or
        /// truncates an existing one. It returns false after logging any failure.
        /// </summary>
        public static bool WriteGameData(string _gameno, GameData _mirdata)
        {
            bool bResult = true;
            Thread.Sleep(100);

            string strLauncherData = string.Empty;
            try
            {
                string fullPath = Path.Combine(GetSaveFolderPath(), string.Format(GameConstants.GameLauncherFileNameFormat, _gameno));

                // This string is kept only for the catch block's log. It keeps null members
                // because JsonConvert uses default settings here.
                strLauncherData = JsonConvert.SerializeObject(_mirdata);
                JsonSerializer serializer = new JsonSerializer();
                // Null fields are left out of the file, so the next load reads them as missing and
                // applies its fallbacks.
                serializer.NullValueHandling = NullValueHandling.Ignore;
                using (StreamWriter sw = new StreamWriter(fullPath))
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, _mirdata);
                }

            }
            catch (Exception ex)
            {
                ErrorLog.SaveLog(ex, string.Empty, strLauncherData);
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Before opening the file, it calls MirUtil.WaitFileUnLock with the path, 100 and true,
        /// then sleeps another 300 ms. Each call therefore blocks for at least 400 ms.
        /// </summary>
        public static bool WriteClientData(ClientData inClientData)
        {
            bool bResult = true;
            Thread.Sleep(100);

            string strClientData = string.Empty;
            try
            {
                string dataPath = Path.Combine(GetSaveFolderPath(), GameConstants.GameClientFileName);

                MirUtil.WaitFileUnLock(dataPath, 100, true);

                Thread.Sleep(300);

                strClientData = JsonConvert.SerializeObject(inClientData);
                JsonSerializer serializer = new JsonSerializer();
                serializer.NullValueHandling = NullValueHandling.Ignore;
                using (StreamWriter sw = new StreamWriter(dataPath))
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, inClientData);

                }


            }
            catch (Exception ex)
            {
                ErrorLog.SaveLog(ex, string.Empty, strClientData);
                bResult = false;
            }

            return bResult;
        }
    }
}
