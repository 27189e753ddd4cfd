/*
 * Tracks Bluetooth LE association endpoints with a DeviceWatcher and keeps two lists: devices that
 * have a name, and nameless ones held back until an update gives them a name. Each watcher event
 * is marshalled onto the form's thread with Invoke, and any event whose sender is not the current
 * watcher is dropped. Callers set the three Action callbacks to learn when the first enumeration
 * ends, when a known device changes, and when the watcher stops on its own. Call
 * StartBleDeviceWatcher to begin and StopBleDeviceWatcher to end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Windows.Foundation;
using Windows.Devices.Enumeration;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Collections.ObjectModel;

namespace BatteryGadget
{
    public class BleDeviceManager
    {
        /// <summary>
        /// The current watcher, or null before a start and after a stop. Every handler compares its
        /// sender with this field, so events from a discarded watcher do nothing.
        /// </summary>
        DeviceWatcher deviceWatcher;
        /// <summary>
        /// Used only to run watcher events on the thread that owns this form.
        /// </summary>
        Form form;

        //接続可能デバイス
        ObservableCollection<BluetoothLEDeviceDisplay> KnownDevices = new ObservableCollection<BluetoothLEDeviceDisplay>();
        //不明なデバイス
        List<DeviceInformation> UnknownDevices = new List<DeviceInformation>();

        /// <summary>
        ///  BleDeviceが更新されたときに走る
        /// </summary>
        public Action<BluetoothLEDeviceDisplay[]> BleDevicesOnEnumerationComplete = x => { };
        /// <summary>
        /// The callbacks default to no-op lambdas, so the handlers can call them without a null
        /// check unless a caller assigns null. Each one receives a snapshot array, not the live
        /// collection.
        /// </summary>
        public Action<BluetoothLEDeviceDisplay[]> BleDevicesOnUpdate = x => { };
        public Action BleDevicesOnStop = () => { };


        public BleDeviceManager(Form f)
        {
            form = f;
        }

        /// <summary>
        /// 接続可能なBLEデバイスの監視を開始する
        /// </summary>
        public void StartBleDeviceWatcher()
        {
            // Extra endpoint properties the watcher fetches for each device, so they arrive with
            // Added and Updated.
            var requestedProperties = new string[]
            {
                "System.Devices.Aep.DeviceAddress",
                "System.Devices.Aep.IsConnected",
                "System.Devices.Aep.Bluetooth.Le.IsConnectable",
            };
            // The AQS filter restricts the watcher to endpoints whose protocol id equals the GUID
            // in this string.
            var aqsAllBluetoothLEDevices = "(System.Devices.Aep.ProtocolId:=\"{bb7bb05e-5972-42b5-94fc-76eaa7084d49}\")";
            deviceWatcher = DeviceInformation.CreateWatcher(
                aqsAllBluetoothLEDevices,
                requestedProperties,
                DeviceInformationKind.AssociationEndpoint);

            // Register event handlers before starting the watcher.
            deviceWatcher.Added += new TypedEventHandler<DeviceWatcher, DeviceInformation>(DeviceWatcher_Added);
            deviceWatcher.Updated += new TypedEventHandler<DeviceWatcher, DeviceInformationUpdate>(DeviceWatcher_Updated);
            deviceWatcher.Removed += new TypedEventHandler<DeviceWatcher, DeviceInformationUpdate>(DeviceWatcher_Removed);
            deviceWatcher.EnumerationCompleted += new TypedEventHandler<DeviceWatcher, Object>(DeviceWatcher_EnumerationCompleted);
            deviceWatcher.Stopped += new TypedEventHandler<DeviceWatcher, Object>(DeviceWatcher_Stopped);

            // Only KnownDevices is emptied before Start, so the new watcher's Added events rebuild
            // it from scratch.
            KnownDevices.Clear();
            deviceWatcher.Start();

        }

        /// <summary>
        /// BLEデバイスの監視を停止する
        /// </summary>
        public void StopBleDeviceWatcher()
        {
            if (deviceWatcher != null)
            {
                // The handlers are removed before Stop, so a watcher stopped on purpose raises
                // nothing more and BleDevicesOnStop does not start it again.
                deviceWatcher.Added -= new TypedEventHandler<DeviceWatcher, DeviceInformation>(DeviceWatcher_Added);
                deviceWatcher.Updated -= new TypedEventHandler<DeviceWatcher, DeviceInformationUpdate>(DeviceWatcher_Updated);
                deviceWatcher.Removed -= new TypedEventHandler<DeviceWatcher, DeviceInformationUpdate>(DeviceWatcher_Removed);
                deviceWatcher.EnumerationCompleted -= new TypedEventHandler<DeviceWatcher, Object>(DeviceWatcher_EnumerationCompleted);
                deviceWatcher.Stopped -= new TypedEventHandler<DeviceWatcher, Object>(DeviceWatcher_Stopped);

                deviceWatcher.Stop();
                // Clearing the field makes any event the old watcher still delivers fail the
                // sender check. It also means a second call to this method does nothing.
                deviceWatcher = null;
            }
        }

        /// <summary>
        /// 検知したデバイスをリストに入れる
        /// </summary>
        public BluetoothLEDeviceDisplay[] GetBluetoothLEDeviceDisplays()
        {
            // A copy, so callers cannot change the watched collection through it.
            return KnownDevices.ToArray();
        }


        /// <summary>
        /// すでに検知したデバイスかどうか
        /// </summary>
        private BluetoothLEDeviceDisplay FindBluetoothLEDeviceDisplay(string id)
        {
            // Linear search by Id that returns the first match, or null when none is found.
            // FindUnknownDevice does the same for the nameless list.
            foreach (BluetoothLEDeviceDisplay bleDeviceDisplay
                              in KnownDevices)
            {
                if (bleDeviceDisplay.Id == id)
                {
                    return bleDeviceDisplay;
                }
            }
            return null;
        }

        private DeviceInformation FindUnknownDevice(string id)
        {
            foreach (DeviceInformation unknownDevice
                              in UnknownDevices)
            {
                if (unknownDevice.Id == id)
                {
                    return unknownDevice;
                }
            }
            return null;
        }

        private void DeviceWatcher_Added(DeviceWatcher sender, DeviceInformation deviceInfo)
        {
            // Invoke blocks the watcher's thread until the lambda has run on the form's thread, so
            // all list changes happen on one thread, in the order the events arrive.
            form.Invoke((MethodInvoker)(() =>
            {
                lock (this)
                {
                    if (sender == deviceWatcher)
                    {
                        // Duplicates are checked only against KnownDevices; a repeated Added event
                        // for a nameless device adds it to UnknownDevices again.
                        if (FindBluetoothLEDeviceDisplay(deviceInfo.Id) != null)
                        {
                            return;
                        }

                        // A nameless endpoint is parked in UnknownDevices, and Updated promotes it
                        // once a name appears.
                        if (deviceInfo.Name != string.Empty)
                        {
                            KnownDevices.Add(new BluetoothLEDeviceDisplay(deviceInfo));

                        }
                        else
                        {
                            //繋げるかわからないデバイス
                            UnknownDevices.Add(deviceInfo);
                        }
                    }//ここまで
                }
            }));
        }

        void DeviceWatcher_Updated(DeviceWatcher sender, DeviceInformationUpdate deviceInfoUpdate)
        {
            form.Invoke((MethodInvoker)(() =>
            {
                lock (this)
                {
                    if (sender == deviceWatcher)
                    {
                        //リストにあるなら
                        BluetoothLEDeviceDisplay bleDeviceDisplay = FindBluetoothLEDeviceDisplay(deviceInfoUpdate.Id);
                        if (bleDeviceDisplay != null)
                        {
                            bleDeviceDisplay.Update(deviceInfoUpdate);
                            // Only updates to devices already in KnownDevices raise
                            // BleDevicesOnUpdate.
                            BleDevicesOnUpdate(KnownDevices.ToArray());
                        }
                        else
                        {
                            //ないなら
                            DeviceInformation unknownDevice = FindUnknownDevice(deviceInfoUpdate.Id);
                            if (unknownDevice != null)
                            {
                                unknownDevice.Update(deviceInfoUpdate);
                                //使えるデバイスと判断したら
                                if (unknownDevice.Name != string.Empty)
                                {
                                    KnownDevices.Add(new BluetoothLEDeviceDisplay(unknownDevice));
                                    UnknownDevices.Remove(unknownDevice);
                                }
                            }
                        }
                    }//ここまで
                }
            }));
        }

        void DeviceWatcher_Removed(DeviceWatcher sender, DeviceInformationUpdate deviceInfoUpdate)
        {
            form.Invoke((MethodInvoker)(() =>
            {
                lock (this)
                {
                    if (sender == deviceWatcher)
                    {
                        //resultcollection
                        BluetoothLEDeviceDisplay bleDeviceDisplay = FindBluetoothLEDeviceDisplay(deviceInfoUpdate.Id);
                        if (bleDeviceDisplay != null)
                        {
                            KnownDevices.Remove(bleDeviceDisplay);
                        }

                        //unknowndevice
                        DeviceInformation unknownDevice = FindUnknownDevice(deviceInfoUpdate.Id);
                        // An id is looked up in both lists and removed from whichever holds it. No
                        // callback is raised for a removal.
                        if (unknownDevice != null)
                        {
                            UnknownDevices.Remove(unknownDevice);
                        }
                    }//ここまで
                }
            }));
        }

        void DeviceWatcher_EnumerationCompleted(DeviceWatcher sender, object e)
        {
            form.Invoke((MethodInvoker)(() =>
            {
                if (sender == deviceWatcher)
                {
                    // Reports the device list as it stands at the end of the initial enumeration.
                    // Devices added later show up through GetBluetoothLEDeviceDisplays or in the
                    // arrays passed to BleDevicesOnUpdate.
                    BleDevicesOnEnumerationComplete(KnownDevices.ToArray());
                }
            }));
        }

        void DeviceWatcher_Stopped(DeviceWatcher sender, object e)
        {
            form.Invoke((MethodInvoker)(() =>
            {
                if (sender == deviceWatcher)
                {
                    // StopBleDeviceWatcher unsubscribes this handler before calling Stop, so this
                    // point is reached only when the current watcher stops without that method
                    // being called.
                    BleDevicesOnStop();
                }
            }
           ));

        }

    }
}
