// Stand-in for the Windows Runtime Bluetooth LE device and GATT API (Windows.Devices.Bluetooth,
// its GenericAttributeProfile and Windows.Storage.Streams): a device is its current entry in the
// device file of DeviceFile.cs, and the Battery Service (0x180F) with its Battery Level
// characteristic (0x2A19) exists when the entry has a level.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus
    {
        Disconnected = 0,
        Connected = 1,
    }

    public enum BluetoothCacheMode
    {
        Cached = 0,
        Uncached = 1,
    }

    public sealed class BluetoothLEDevice : IDisposable
    {
        internal static readonly Guid BatteryService = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        internal static readonly Guid BatteryLevel = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

        private readonly DeviceEntry entry;

        private BluetoothLEDevice(DeviceEntry entry)
        {
            this.entry = entry;
        }

        public BluetoothConnectionStatus ConnectionStatus =>
            entry.Connected ? BluetoothConnectionStatus.Connected : BluetoothConnectionStatus.Disconnected;

        /// <summary>Gives null for an id that is not in the device file, as for a device out of range.</summary>
        public static IAsyncOperation<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            return Operation.Run(() =>
            {
                var devices = DeviceFile.Read();
                return devices != null && devices.TryGetValue(deviceId, out DeviceEntry entry)
                    ? new BluetoothLEDevice(entry) : null;
            });
        }

        public IAsyncOperation<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid)
        {
            var services = new List<GattDeviceService>();
            if (serviceUuid == BatteryService && entry.Level.HasValue)
            {
                services.Add(new GattDeviceService(entry.Level.Value));
            }
            return Operation.Done(new GattDeviceServicesResult(services));
        }

        /// <summary>A device read from the file holds no handle, so closing it frees nothing.</summary>
        public void Dispose()
        {
        }
    }

    internal static class Operation
    {
        internal static IAsyncOperation<T> Run<T>(Func<T> work) => new AsyncOperation<T>(Task.Run(work));

        internal static IAsyncOperation<T> Done<T>(T result) => new AsyncOperation<T>(Task.FromResult(result));
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    /// <summary>
    /// This stub has only Success and Unreachable; the Windows Runtime enum also has ProtocolError
    /// and AccessDenied.
    /// </summary>
    public enum GattCommunicationStatus
    {
        Success = 0,
        Unreachable = 1,
    }

    public sealed class GattDeviceServicesResult
    {
        internal GattDeviceServicesResult(IReadOnlyList<GattDeviceService> services)
        {
            Services = services;
        }

        /// <summary>
        /// Fixed at Success here, as are the other two results below, whereas the Windows Runtime
        /// reports Unreachable or another failure when the device cannot be reached.
        /// </summary>
        public GattCommunicationStatus Status => GattCommunicationStatus.Success;
        public IReadOnlyList<GattDeviceService> Services { get; }
    }

    public sealed class GattDeviceService : IDisposable
    {
        private readonly int level;

        internal GattDeviceService(int level)
        {
            this.level = level;
        }

        public IAsyncOperation<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid characteristicUuid)
        {
            var characteristics = new List<GattCharacteristic>();
            if (characteristicUuid == BluetoothLEDevice.BatteryLevel)
            {
                characteristics.Add(new GattCharacteristic(characteristicUuid, level));
            }
            return Operation.Done(new GattCharacteristicsResult(characteristics));
        }

        /// <summary>No GATT session is opened here, so closing the service frees nothing.</summary>
        public void Dispose()
        {
        }
    }

    public sealed class GattCharacteristicsResult
    {
        internal GattCharacteristicsResult(IReadOnlyList<GattCharacteristic> characteristics)
        {
            Characteristics = characteristics;
        }

        public GattCommunicationStatus Status => GattCommunicationStatus.Success;
        public IReadOnlyList<GattCharacteristic> Characteristics { get; }
    }

    public sealed class GattCharacteristic
    {
        private readonly int level;

        internal GattCharacteristic(Guid uuid, int level)
        {
            Uuid = uuid;
            this.level = level;
        }

        public Guid Uuid { get; }

        /// <summary>The Battery Level value: one byte, the level in percent.</summary>
        public IAsyncOperation<GattReadResult> ReadValueAsync(BluetoothCacheMode cacheMode)
        {
            // The cache mode is ignored: Uncached gives the same file value as Cached, while the
            // Windows Runtime reads Uncached values from the device itself.
            return Operation.Done(new GattReadResult(new Windows.Storage.Streams.Buffer(new[] { (byte)level })));
        }
    }

    public sealed class GattReadResult
    {
        internal GattReadResult(IBuffer value)
        {
            Value = value;
        }

        public GattCommunicationStatus Status => GattCommunicationStatus.Success;
        public IBuffer Value { get; }
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal sealed class Buffer : IBuffer
    {
        internal Buffer(byte[] bytes)
        {
            Bytes = bytes;
        }

        internal byte[] Bytes { get; }

        public uint Length => (uint)Bytes.Length;
    }

    public sealed class DataReader
    {
        private readonly Buffer buffer;
        private int position;

        private DataReader(Buffer buffer)
        {
            this.buffer = buffer;
        }

        public static DataReader FromBuffer(IBuffer buffer) => new DataReader((Buffer)buffer);

        public void ReadBytes(byte[] value)
        {
            Array.Copy(buffer.Bytes, position, value, 0, value.Length);
            position += value.Length;
        }
    }
}
