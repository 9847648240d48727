/*
 * Checks the embedded region tables. The first test sets the saved region to 0 and then 1,
 * compares a button string, a patch status string and the font name, and restores the saved region
 * afterward. The second asserts that every table holds each key the launcher asks for, including
 * every Resource name.
 */
using Mir4Launcher.Main;
using Mir4Launcher.Util;
using System;
using Xunit;

namespace Mir4Launcher.Tests
{
    public class RegionTests
    {
        [Fact]
        public void EachRegion_GivesItsOwnStringsAndFont()
        {
            // Setting Region writes the user settings, so the old value is restored in finally
            // even if an assertion fails.
            var savedRegion = RegionManager.Region;
            try
            {
                RegionManager.Region = 0;
                Assert.Equal("Start Client 1", BtnString.GetString("RunClient1"));
                // The int overload turns the number back into the name Patch_Completed and looks
                // that name up.
                Assert.Equal("Update complete.", RegionManager.GetString((int)Resource.Patch_Completed));
                Assert.Equal("Segoe UI", FontManager.NowFontPath());

                RegionManager.Region = 1;
                Assert.Equal("클라이언트 1 실행", BtnString.GetString("RunClient1"));
                Assert.Equal("업데이트 완료.", RegionManager.GetString((int)Resource.Patch_Completed));
                Assert.Equal("Malgun Gothic", FontManager.NowFontPath());
            }
            finally
            {
                RegionManager.Region = savedRegion;
            }
        }

        [Fact]
        public void EveryTable_HoldsEveryKeyTheLauncherAsksFor()
        {
            var keys = new[]
            {
                "RegionName", "FontFamily", "RunClient1", "RunClient2", "UpdateState_1", "UpdateState_2", "UpdateState_3",
                "BtnCommunity", "BtnOption",
                "BtnClient_YellowOCommerce", "BtnClient_RoyalMIR", "BtnClient_Pain", "BtnClient_YellowOAcademy",
                "BtnClient_YellowOCommerce_URL", "BtnClient_RoyalMIR_URL", "BtnClient_Pain_URL", "BtnClient_YellowOAcademy_URL",
            };
            for (int region = 0; region < RegionManager.RegionCount; region++)
            {
                var table = RegionManager.GetTable(region);
                foreach (var key in keys)
                    Assert.True(table.ContainsKey(key), $"Region {region} lacks {key}");
                // GetString(int) looks up the enum name, so each new Resource member needs a key
                // in every table.
                foreach (var resource in Enum.GetNames(typeof(Resource)))
                    Assert.True(table.ContainsKey(resource), $"Region {region} lacks {resource}");
            }
        }
    }
}
