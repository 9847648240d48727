/*
 * Maps a JSON object with client_version, one_process_id and two_process_id string fields onto
 * properties for Newtonsoft.Json; missing keys stay null.
 */
namespace Mir4Launcher
{
    using Newtonsoft.Json;
    public class ClientData
    {
        [JsonProperty("client_version")]
        public string client_version { get; set; }
        [JsonProperty("one_process_id")]
        public string one_process_id { get; set; }
        [JsonProperty("two_process_id")]
        public string two_process_id { get; set; }
    }
}
