/*
 * Mutable struct that Newtonsoft.Json fills from the execname, launcher_version, dx_version and
 * region keys; as a value type it is copied on assignment.
 */
namespace Mir4Launcher
{
    using Newtonsoft.Json;
    public struct GameData
    {
        [JsonProperty("execname")]
        public string execname { get; set; }

        [JsonProperty("launcher_version")]
        public string launcher_version { get; set; }
        [JsonProperty("dx_version")]
        public string dx_version { get; set; }
        [JsonProperty("region")]
        public string region { get; set; }
    }
}
