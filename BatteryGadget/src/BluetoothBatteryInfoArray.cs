/*
 * Top-level shape of the monitor's devices reply: a device list and a version string.
 */
using Newtonsoft.Json;

namespace BatteryGadget {
    [JsonObject]
    public class BluetoothBatteryInfoArray {
        [JsonProperty("devices")]
        public BluetoothBatteryInfo[] devices { get; set; }

        [JsonProperty("version")]
        public string version { get; set; }
    }
}
