/*
 * Holds one device's battery record as read from the monitor's JSON, plus a DeviceId that is set
 * in code and never serialized.
 */
using Newtonsoft.Json;

namespace BatteryGadget {
    [JsonObject]
    public class BluetoothBatteryInfo {
        [JsonIgnore]
        public string DeviceId { get; set; }

        [JsonProperty("connected")]
        public bool connected { get; set; }
        [JsonProperty("extra")]
        public string extra { get; set; }
        [JsonProperty("icon")]
        public string icon { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("secs_since_update")]
        public int secs_since_update { get; set; }

        /// <summary>
        /// -1 stays when the JSON has no level or a null one, the same value GetBatteryVolume
        /// returns on failure.
        /// </summary>
        [JsonProperty("level")]
        public int level { get; set; } = -1;
    }
}
