/*
 * Fetches the device list from a local HTTP service and turns it into BluetoothBatteryInfo
 * records. GetBluetoothBatteryInfoArray calls SendRequestToBluetoothBatteryMonitor, which gives
 * back the body or null, and then deserializes that body. Every failure ends in an empty array, so
 * callers never receive null.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;

namespace BatteryGadget {
    public class BluetoothBatteryMonitorClient {
        /// <summary>
        /// One HttpClient is reused for every request this instance makes.
        /// </summary>
        private HttpClient client = new HttpClient();
        public BluetoothBatteryMonitorClient() {
        }

        public async Task<BluetoothBatteryInfo[]> GetBluetoothBatteryInfoArray() {
            string result = default;
            BluetoothBatteryInfoArray info = default;
            try {
                result = await SendRequestToBluetoothBatteryMonitor();
                if (result != null) {
                    // A body that deserializes to null makes the next line throw, and the catch
                    // turns that into the empty array.
                    info = Newtonsoft.Json.JsonConvert.DeserializeObject<BluetoothBatteryInfoArray>(result,
                        new Newtonsoft.Json.JsonSerializerSettings {
                            NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                        });
                    // A reply without a devices field leaves devices null and falls through to the
                    // empty array.
                    if (info.devices != null) {
                        return info.devices;
                    }
                }
            } catch (Exception) {
                // at this moment we just ignore exceptions, if any
            }
            return new BluetoothBatteryInfo[0];
        }

        private async Task<string> SendRequestToBluetoothBatteryMonitor() {
            try {
                var request = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1:9876/devices");
                HttpResponseMessage response = await client.SendAsync(request);
                // Any status other than 200, and any send or read error, yields null.
                if (response.StatusCode == HttpStatusCode.OK) {
                    return await response.Content.ReadAsStringAsync();
                }
            } catch (Exception) {
                // ignored exceptions    
            }
            return null;
        }
    }
}
