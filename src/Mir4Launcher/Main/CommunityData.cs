/*
 * Describes one community link: its display name, its font, its address, the command its button
 * runs and which of the four community entries it is.
 */
using System.Windows.Input;

namespace Mir4Launcher.Main
{
    public enum CommunityType
    {
        YellowO_Commerce,
        RoyalMIR,
        BeeZZang_Pain,
        YellowO_Academy
    }

    /// <summary>
    /// One link of the community popup.
    /// </summary>
    public class CommunityData
    {
        public string Name { get; set; }
        public string TargetFont { get; set; }
        public string URL { get; set; }
        public ICommand WebBtnClick { get; set; }
        public CommunityType Tag { get; set; }
    }
}
