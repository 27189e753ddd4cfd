// Stand-in for the Windows Runtime device enumeration (Windows.Devices.Enumeration): a watcher
// over the device file of DeviceFile.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Windows.Foundation;

namespace Windows.Devices.Enumeration
{
    public enum DeviceInformationKind
    {
        Unknown = 0,
        AssociationEndpoint = 5,
    }

    public sealed class DeviceInformationPairing
    {
        internal DeviceInformationPairing(bool isPaired)
        {
            IsPaired = isPaired;
        }

        public bool IsPaired { get; }
    }

    public sealed class DeviceInformationUpdate
    {
        internal DeviceInformationUpdate(DeviceEntry entry)
        {
            Entry = entry;
        }

        internal DeviceEntry Entry { get; }

        public string Id => Entry.Id;
    }

    public sealed class DeviceInformation
    {
        private DeviceEntry entry;

        internal DeviceInformation(DeviceEntry entry)
        {
            this.entry = entry;
        }

        public string Id => entry.Id;
        public string Name => entry.Name ?? "";
        public DeviceInformationPairing Pairing => new DeviceInformationPairing(entry.Paired);
        public IReadOnlyDictionary<string, object> Properties => entry.Properties;

        public void Update(DeviceInformationUpdate update)
        {
            entry = update.Entry;
        }

        /// <summary>The AQS filter and the requested properties are not applied: every device in
        /// the file is a Bluetooth LE association endpoint with the properties the gadget reads.</summary>
        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties, DeviceInformationKind kind)
        {
            return new DeviceWatcher();
        }
    }

    /// <summary>
    /// Start reads the device file on a worker thread, raises Added for each device and then
    /// EnumerationCompleted. While started it reads the file again every two seconds and raises
    /// Added, Updated and Removed for what changed. If the file disappears, the watcher aborts and
    /// raises Stopped, as a watcher does when the radio goes away; Stop ends it and raises Stopped.
    /// Events come on the worker thread.
    /// </summary>
    public sealed class DeviceWatcher
    {
        private const int PollMilliseconds = 2000;

        private volatile bool stopping;

        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Updated;
        public event TypedEventHandler<DeviceWatcher, DeviceInformationUpdate> Removed;
        public event TypedEventHandler<DeviceWatcher, object> EnumerationCompleted;
        public event TypedEventHandler<DeviceWatcher, object> Stopped;

        internal DeviceWatcher()
        {
        }

        public void Start()
        {
            new Thread(Watch) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stopping = true;
        }

        private void Watch()
        {
            bool hadFile = DeviceFile.Exists;
            var known = DeviceFile.Read() ?? new Dictionary<string, DeviceEntry>();
            foreach (DeviceEntry entry in known.Values)
            {
                Added?.Invoke(this, new DeviceInformation(entry));
            }
            EnumerationCompleted?.Invoke(this, null);

            while (!stopping)
            {
                Thread.Sleep(PollMilliseconds);
                if (stopping) break;
                bool hasFile = DeviceFile.Exists;
                if (hadFile && !hasFile) break;
                hadFile = hasFile;

                var current = DeviceFile.Read();
                if (current == null) continue;
                foreach (DeviceEntry entry in current.Values)
                {
                    if (!known.TryGetValue(entry.Id, out DeviceEntry old))
                    {
                        Added?.Invoke(this, new DeviceInformation(entry));
                    }
                    else if (!old.SameAdvertisement(entry))
                    {
                        Updated?.Invoke(this, new DeviceInformationUpdate(entry));
                    }
                }
                foreach (DeviceEntry entry in known.Values.Where(entry => !current.ContainsKey(entry.Id)))
                {
                    Removed?.Invoke(this, new DeviceInformationUpdate(entry));
                }
                known = current;
            }
            Stopped?.Invoke(this, null);
        }
    }
}
