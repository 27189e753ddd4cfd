/*
 * Wraps a Windows Bluetooth LE enumeration record for data binding and can read the device's
 * battery level over GATT. The properties read straight through to the wrapped DeviceInformation,
 * so Update applies a change to it and then raises PropertyChanged for each exposed name except
 * Icon. GetBatteryVolume opens the device by Id, finds the standard Battery Service and reads its
 * Battery Level characteristic uncached. It returns the level or -1, and it releases the device
 * and services it opened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Remoting.Contexts;
using Windows.Devices.Bluetooth;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;

namespace BatteryGadget {
    public class BluetoothLEDeviceDisplay : INotifyPropertyChanged {
        public BluetoothLEDeviceDisplay(Windows.Devices.Enumeration.DeviceInformation deviceInfoIn) {
            this.DeviceInformation = deviceInfoIn;
        }

        public Windows.Devices.Enumeration.DeviceInformation DeviceInformation { get; private set; }

        public String Id => DeviceInformation.Id;
        public String Name => DeviceInformation.Name;
        public bool IsPaired => DeviceInformation.Pairing.IsPaired;
        /// <summary>
        /// These flags come from the property bag as boxed values; a null value casts to a null
        /// bool? and reads as false.
        /// </summary>
        public bool IsConnected => ((bool?)DeviceInformation.Properties["System.Devices.Aep.IsConnected"]).GetValueOrDefault();
        public bool IsConnectable => ((bool?)DeviceInformation.Properties["System.Devices.Aep.Bluetooth.Le.IsConnectable"]).GetValueOrDefault();

        public IReadOnlyDictionary<string, object> Properties => DeviceInformation.Properties;

        /// <summary>
        /// Returns null when the stored icon value is null.
        /// </summary>
        public String Icon => (String)DeviceInformation.Properties["System.Devices.Icon"];

        public event PropertyChangedEventHandler PropertyChanged;

        public void Update(Windows.Devices.Enumeration.DeviceInformationUpdate deviceInfoUpdate) {
            DeviceInformation.Update(deviceInfoUpdate);

            // Raised after the update so that listeners re-read fresh values; Icon is not among
            // the names raised.
            OnPropertyChanged("Id");
            OnPropertyChanged("Name");
            OnPropertyChanged("DeviceInformation");
            OnPropertyChanged("IsPaired");
            OnPropertyChanged("IsConnected");
            OnPropertyChanged("Properties");
            OnPropertyChanged("IsConnectable");
        }

        protected void OnPropertyChanged(string name) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }


        /// <summary>
        /// Returns 0 to 100 from the device, or -1 when the service, characteristic or read is
        /// missing, fails or times out.
        /// </summary>
        public async Task<int> GetBatteryVolume() {
            BluetoothLEDevice bluetoothLeDevice = null;
            GattDeviceServicesResult result = null;
            try {
                // Any exception from here on, including one caused by a null device, lands in the
                // outer catch and gives -1.
                bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(this.Id);

                // 0x180F is the Bluetooth SIG Battery Service UUID, written in its 128-bit base
                // form.
                result = await bluetoothLeDevice.GetGattServicesForUuidAsync(new Guid("0000180f-0000-1000-8000-00805f9b34fb"));

                Console.WriteLine("result.Status = " + result.Status);

                if (result.Status == GattCommunicationStatus.Success) {
                    GattDeviceService batteryService = null;
                    // Only the first matching service is used.
                    if (result.Services != null && result.Services.Count > 0) {
                        batteryService = result.Services[0];
                    }

                    if (batteryService != null) {
                        // 0x2A19 is the Battery Level characteristic, a single byte holding a
                        // percentage.
                        GattCharacteristicsResult batteryLevelResult = await batteryService.GetCharacteristicsForUuidAsync(new Guid("00002a19-0000-1000-8000-00805f9b34fb"));

                        if (batteryLevelResult.Status == GattCommunicationStatus.Success) {
                            // Each characteristic is tried in turn. The first successful read
                            // returns, while a timeout, a disconnect or an error prints a message
                            // and moves on to the next one.
                            foreach (GattCharacteristic ch in batteryLevelResult.Characteristics) {
                                Console.WriteLine("Characteristics UUID = " + ch.Uuid.ToString());
                                Console.WriteLine("reading value...");
                                try {
                                    // in case someone call this method while the bluetooth device is disconnected. don't want to get hanged.
                                    if (bluetoothLeDevice.ConnectionStatus == BluetoothConnectionStatus.Connected) {
                                        Task<GattReadResult> ft = ch.ReadValueAsync(BluetoothCacheMode.Uncached).AsTask();
                                        // Wait blocks the calling thread for up to 500 ms; on
                                        // timeout the read task is left running and its result is
                                        // not used.
                                        if (ft.Wait(500)) // wait 500ms at most, prevent from waiting too long
                                        {
                                            if (GattCommunicationStatus.Success.Equals(ft.Result.Status)) {
                                                IBuffer b = ft.Result.Value;
                                                byte[] data = new byte[b.Length];
                                                DataReader.FromBuffer(b).ReadBytes(data);

                                                // Only the first byte counts, so a value of 0x4B
                                                // gives level 75. An empty buffer throws here and is
                                                // handled by the catch below like any other failed
                                                // read.
                                                int level = data[0];
                                                Console.WriteLine("battery level = " + level);
                                                return level;
                                            }
                                        } else {
                                            Console.WriteLine("timeout.");
                                        }
                                    } else {
                                        Console.WriteLine("device disconnected.");
                                    }
                                } catch (Exception ex) {
                                    Console.WriteLine(ex);
                                    if (ex.InnerException != null) {
                                        Console.WriteLine(ex.InnerException);
                                    }
                                }
                                Console.WriteLine("exit.");
                            }
                        }
                    } else {
                        Console.WriteLine("not find battery service");
                    }
                }
            } catch (Exception ex) {
                Console.WriteLine(ex);
            } finally {
                // The device and each service hold an open handle and session until closed.
                if (result?.Services != null) {
                    foreach (GattDeviceService service in result.Services) service.Dispose();
                }
                bluetoothLeDevice?.Dispose();
            }
            return -1;
        }
    }
}
