// Stand-in for the Bluetooth LE radio: the devices in range are listed in the JSON file named by
// the environment variable BLE_DEVICES_FILE, an array of
//   { "id", "name" (may be ""), "connected", "connectable", "level" (optional: no battery
//     service without it), "icon" (optional) }
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Windows
{
    internal sealed class DeviceEntry
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; } = "";
        [JsonProperty("connected")] public bool Connected { get; set; }
        [JsonProperty("connectable")] public bool Connectable { get; set; }
        [JsonProperty("paired")] public bool Paired { get; set; }
        [JsonProperty("level")] public int? Level { get; set; }
        [JsonProperty("icon")] public string Icon { get; set; }

        internal IReadOnlyDictionary<string, object> Properties => new Dictionary<string, object>
        {
            ["System.Devices.Aep.IsConnected"] = Connected,
            ["System.Devices.Aep.Bluetooth.Le.IsConnectable"] = Connectable,
            ["System.Devices.Icon"] = Icon,
        };

        /// <summary>True when what the device advertises (all but its battery level) is the same.</summary>
        internal bool SameAdvertisement(DeviceEntry other) =>
            Name == other.Name && Connected == other.Connected &&
            Connectable == other.Connectable && Paired == other.Paired && Icon == other.Icon;
    }

    internal static class DeviceFile
    {
        internal static string Path => Environment.GetEnvironmentVariable("BLE_DEVICES_FILE");

        internal static bool Exists => !string.IsNullOrEmpty(Path) && File.Exists(Path);

        /// <summary>The devices in the file, by id; none when there is no file, null while the file
        /// cannot be read (for example half written).</summary>
        internal static Dictionary<string, DeviceEntry> Read()
        {
            var devices = new Dictionary<string, DeviceEntry>();
            try
            {
                if (!Exists) return devices;
                foreach (DeviceEntry entry in JsonConvert.DeserializeObject<DeviceEntry[]>(File.ReadAllText(Path)) ?? new DeviceEntry[0])
                {
                    devices[entry.Id] = entry;
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                return null;
            }
            return devices;
        }
    }
}
