/*
 * Builds display entries from battery records. Each entry gets a key that is unique within one
 * call, plus a count of how many times its name has appeared so far. Records are walked in order,
 * and a running count per base key is appended, so the third record with the same base key gets
 * the suffix 3.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BatteryGadget {
    public sealed class DeviceDisplayEntry {
        public static DeviceDisplayEntry[] Create(BluetoothBatteryInfo[] devices) {
            var entries = new List<DeviceDisplayEntry>();
            var occurrences = new Dictionary<string, int>(StringComparer.Ordinal);
            var nameOccurrences = new Dictionary<string, int>(StringComparer.Ordinal);

            foreach (var device in devices ?? new BluetoothBatteryInfo[0]) {
                string name = device.name ?? "";
                nameOccurrences.TryGetValue(name, out int nameOccurrence);
                // Null and empty names count together, so two unnamed records get 1 and then 2.
                nameOccurrences[name] = ++nameOccurrence;

                // DeviceId wins when present, otherwise name plus icon; Base64 keeps any colons
                // inside the values from blurring the parts of the key.
                string baseKey = !string.IsNullOrEmpty(device.DeviceId)
                    ? "ble:" + Encode(device.DeviceId)
                    : "monitor:" + Encode(name) + ":" + Encode(device.icon ?? "");

                occurrences.TryGetValue(baseKey, out int occurrence);
                occurrences[baseKey] = ++occurrence;

                entries.Add(new DeviceDisplayEntry {
                    Info = device,
                    Key = baseKey + ":" + occurrence.ToString(),
                    NameOccurrence = nameOccurrence
                });
            }

            return entries.ToArray();
        }

        private static string Encode(string value) {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(bytes);
        }

        public BluetoothBatteryInfo Info { get; private set; }
        public string Key { get; private set; }
        public int NameOccurrence { get; private set; }
    }
}
