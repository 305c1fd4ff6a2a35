/*
 * Finds devices on remote hosts through .NET remoting over HTTP, keeps their proxies and those of
 * devices opened from files, and loads each device's register model from a .db file. The
 * constructor stores the path and hosts and calls Load, whose search fills the found-devices pair;
 * RefreshRemoteDevicesFromDevicesFound then makes that pair the remote devices, invalidating the
 * previous proxies. Screens get their proxies from LoadDeviceObject, which clones a remote proxy
 * or creates an offline one and attaches a model read from dbPath plus the key's DdbFileName.
 * Offline proxies are kept apart, keyed by FullUserName. Progress and errors go out through the
 * base class's status events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using PdeDeviceLib;
using PdeUtilities;
using TorraZo;

namespace PdeManager
{
    /// <summary>
    /// Finds the devices of the remote hosts, keeps their proxies and the
    /// devices opened from files, and loads the register model of a device
    /// from the .db file that the application information names for it.
    /// </summary>
    public class PdeDeviceManager : PdeDbMgrBase
    {
        // Port of the remote hosts' PdeCmnApiObject.rem.
        public static int RemotePort = 10020;

        /// <summary>
        /// Joined to the file name by plain concatenation in LoadModel, so it must already end with
        /// a path separator.
        /// </summary>
        private string dbPath;
        private List<IPAddress> hostIpAddresses;
        /// <summary>
        /// The key lists keep discovery order; the dictionaries are keyed by FullUserName, so a
        /// duplicate name overwrites the proxy while the list keeps both keys.
        /// </summary>
        private List<PdeDeviceKey> remoteDeviceKeys = new List<PdeDeviceKey>();
        private Dictionary<string, PdeDeviceProxy> remoteDevices = new Dictionary<string, PdeDeviceProxy>();
        private List<PdeDeviceKey> devicesFoundKeys = new List<PdeDeviceKey>();
        private Dictionary<string, PdeDeviceProxy> devicesFound = new Dictionary<string, PdeDeviceProxy>();
        private Dictionary<string, PdeDeviceProxy> offlineDevices = new Dictionary<string, PdeDeviceProxy>();

        /// <summary>
        /// Load runs inside the constructor, so no handler can be subscribed yet and the first
        /// search's status events reach nobody.
        /// </summary>
        public PdeDeviceManager(string dbPath, List<IPAddress> hostIpAddresses)
            : base(dbPath)
        {
            this.dbPath = dbPath;
            this.hostIpAddresses = hostIpAddresses;
            Load();
        }

        /// <summary>
        /// Finds the devices of the hosts in the settings.
        /// </summary>
        public override void Load()
        {
            // First search: every host, from handle 0, at most 100 devices in total, I2C and other
            // devices alike.
            FindRemoteDevices(hostIpAddresses, 0, 100, false);
            RefreshRemoteDevicesFromDevicesFound();
        }

        public override object GetObjectByKey(string key)
        {
            return GetRemoteDevice(key);
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the manager's list.
        /// </summary>
        public PdeDeviceKey[] RemoteDeviceKeys
        {
            get { return remoteDeviceKeys.ToArray(); }
        }

        /// <summary>
        /// One key per device type, revision and direction that the application knows.
        /// </summary>
        public List<PdeDeviceKey> DefaultDeviceKeyList
        {
            get
            {
                List<PdeDeviceKey> keys = new List<PdeDeviceKey>();
                foreach (PdeDeviceInfo info in PdeInfoMgr.Mgr.ApplicationInfo.Devices)
                {
                    if (info.Hidden)
                        continue;
                    // Each revision gets its own key; Hidden entries are skipped.
                    for (int i = 0; i < info.Revisions.Length; i++)
                    {
                        PdeDeviceKey key = new PdeDeviceKey(info.Number, info.Revisions[i]);
                        // The chip fields are set as well, so ModelDeviceId and DbFileName use the
                        // chip id and revision for these keys.
                        key.ChipDeviceId = (UInt16)info.Number;
                        key.ChipRevisionId = (byte)info.Revisions[i];
                        // The direction index is the revision index divided by RevisionsPerMode:
                        // with 2 per mode, revisions 0 to 3 use directions 0, 0, 1, 1.
                        key.Direction = info.DeviceDirection[i / info.RevisionsPerMode];
                        SetKeyType(key);
                        keys.Add(key);
                    }
                }
                return keys;
            }
        }

        /// <summary>
        /// Linear search; the first entry with that number wins, and null means the device is
        /// unknown.
        /// </summary>
        private PdeDeviceInfo GetDeviceInfo(int deviceId)
        {
            foreach (PdeDeviceInfo info in PdeInfoMgr.Mgr.ApplicationInfo.Devices)
            {
                if (info.Number == deviceId)
                    return info;
            }
            return null;
        }

        private static int ModelDeviceId(PdeDeviceKey key)
        {
            // The chip id is preferred; a key whose ChipDeviceId is 0 falls back to its PCI device
            // id.
            return (key.ChipDeviceId != 0) ? key.ChipDeviceId : key.PciDeviceId;
        }

        private void SetKeyType(PdeDeviceKey key)
        {
            // The family is derived from the type, so this order is required; DbFileName may leave
            // DdbFileName null.
            key.PdeDevType = PdeDeviceUtil.DetermineBritetorDeviceType(key);
            key.DeviceFamily = PdeDeviceUtil.DetermineDeviceFamily(key.PdeDevType);
            key.DdbFileName = DbFileName(key);
        }

        private string DbFileName(PdeDeviceKey key)
        {
            PdeDeviceInfo info = GetDeviceInfo(ModelDeviceId(key));
            if (info == null)
                return null;
            // The revision is matched against the info's list: with Revisions {1, 2} and revision
            // 2 the index is 1; an unlisted revision gives -1 and falls back to the first file.
            int rev = Array.IndexOf(info.Revisions, (key.ChipDeviceId != 0) ? key.ChipRevisionId : key.PciRevision);
            return info.DbDeviceFile[rev < 0 ? 0 : rev];
        }

        public PdeLaneStatusProperties GetLaneStatusProperties(int chipDeviceId)
        {
            PdeDeviceInfo info = GetDeviceInfo(chipDeviceId);
            // Null when the chip id has no device info.
            return (info != null) ? info.LaneStatusProperties : null;
        }

        /// <summary>
        /// Connects to the device library of a host through its remoting proxy.
        /// </summary>
        public PdeRemLib GetRemoteLib(IPAddress ip)
        {
            string channelName = "RemoteLib" + ip.ToString();
            // One channel per host, named by its address, registered once and reused by later
            // calls.
            if (ChannelServices.GetChannel(channelName) == null)
            {
                IDictionary props = new Hashtable();
                props["name"] = channelName;
                // The remoting timeout is in milliseconds, so each call to a host gives up after 8
                // seconds.
                props["timeout"] = 8000;
                ChannelServices.RegisterChannel(new HttpClientChannel(props, PdeRemClientSinkProvider.CreateFormatterSinkProvider()), false);
            }
            string url = string.Format("http://{0}:{1}/PdeCmnApiObject.rem", ip, RemotePort);
            // Activator.GetObject only builds a proxy; the host is first contacted by the next
            // remote call, GetNumberOfDevices.
            PdeRemLib remLib = (PdeRemCmnApi)Activator.GetObject(typeof(PdeRemCmnApi), url);
            remLib.ChannelName = channelName;
            return remLib;
        }

        /// <summary>
        /// Searches the hosts for devices, from device number firstDevice on, at most maxDevices;
        /// with i2cOnly only the devices reached through I2C. The devices found are returned and kept
        /// until RefreshRemoteDevicesFromDevicesFound makes them the remote devices.
        /// </summary>
        public PdeDeviceKey[] FindRemoteDevices(List<IPAddress> hostIps, int firstDevice, int maxDevices, bool i2cOnly)
        {
            // New collections per search, so the remote devices stay unchanged until
            // RefreshRemoteDevicesFromDevicesFound.
            devicesFoundKeys = new List<PdeDeviceKey>();
            devicesFound = new Dictionary<string, PdeDeviceProxy>();

            foreach (IPAddress ip in hostIps)
            {
                OnStatusChanged("Searching", "Searching devices on " + ip + "...");
                try
                {
                    PdeRemLib remLib = GetRemoteLib(ip);
                    UInt32 numDevices = 0;
                    remLib.GetNumberOfDevices(ref numDevices);
                    // maxDevices counts across all hosts, because the count is of
                    // devicesFoundKeys; firstDevice applies on every host.
                    for (UInt32 handle = (UInt32)firstDevice; handle < numDevices && devicesFoundKeys.Count < maxDevices; handle++)
                    {
                        PdeDeviceKey key = CreateRemoteKey(remLib, handle, ip);
                        // Handles without info or, with i2cOnly, non-I2C devices are skipped and
                        // report no progress.
                        if (key == null || (i2cOnly && !key.IsI2cDevice))
                            continue;
                        PdeDeviceProxy proxy = PdeRemDeviceFactory.Singleton.CreateDevice(handle, remLib, key);
                        // Lets the proxy ask for the current remote proxy of its name after a new
                        // search.
                        proxy.ValidateProxy += new PdeDeviceProxy.ValidateProxyHandler(RevalidateProxy);
                        devicesFoundKeys.Add(key);
                        devicesFound[key.FullUserName] = proxy;
                        // Percent of the host's handles passed: handle 2 of 5 gives 100 * 3 / 5 =
                        // 60.
                        OnPercentChanged(100 * (int)(handle + 1) / (int)numDevices);
                    }
                }
                catch (Exception e)
                {
                    // A failing host is reported and the loop goes on with the next; devices
                    // already found on it stay in the lists.
                    OnStatusChanged("Error", "Host " + ip + " does not answer: " + e.Message);
                }
            }
            // Raised once after all hosts, even when every host failed.
            OnProcessingFinished();
            return devicesFoundKeys.ToArray();
        }

        private PdeDeviceKey CreateRemoteKey(PdeRemLib remLib, UInt32 handle, IPAddress ip)
        {
            BRITETOR_DEVICE_KEY britetorKey = new BRITETOR_DEVICE_KEY();
            // Null when the host cannot describe the handle; the caller skips it.
            if (remLib.GetDeviceInfo(handle, ref britetorKey) != RETURN_CODE.BRITETOR_SUCCESS)
                return null;

            PdeDeviceKey key = new PdeDeviceKey();
            key.BritetorKey = britetorKey;
            key.DeviceLoacation = ip.ToString();
            key.PciType = PCI_DEVICE_TYPE.BRITETOR_PEX_DEVICE;
            SetKeyType(key);

            // Subordinate keys copy the parent's location, family and type but not DdbFileName,
            // which LoadModel works out when needed.
            BRITETOR_DEVICE_KEY[] subKeys = null;
            UInt32 numSubKeys = 0;
            remLib.GetSubordianteDeviceKeys(handle, ref subKeys, ref numSubKeys);
            PdeDeviceKey[] subordinates = new PdeDeviceKey[numSubKeys];
            for (int i = 0; i < numSubKeys; i++)
            {
                subordinates[i] = new PdeDeviceKey();
                subordinates[i].BritetorKey = subKeys[i];
                subordinates[i].DeviceLoacation = key.DeviceLoacation;
                subordinates[i].DeviceFamily = key.DeviceFamily;
                subordinates[i].PdeDevType = key.PdeDevType;
            }
            key.AddSubordinateKeys(subordinates);
            return key;
        }

        private PdeDeviceProxy RevalidateProxy(PdeDeviceKey key)
        {
            // Null if the device was not found by the latest search.
            return GetRemoteDevice(key.FullUserName);
        }

        /// <summary>
        /// Makes the devices found by the last search the remote devices.
        /// </summary>
        public void RefreshRemoteDevicesFromDevicesFound()
        {
            // Every proxy of the previous search is invalidated before it is dropped.
            foreach (PdeDeviceProxy proxy in remoteDevices.Values)
                proxy.InvalidateDevice();
            remoteDevices.Clear();
            remoteDeviceKeys.Clear();
            foreach (PdeDeviceKey key in devicesFoundKeys)
            {
                remoteDeviceKeys.Add(key);
                // Each key in devicesFoundKeys has an entry in devicesFound, since
                // FindRemoteDevices adds both together.
                remoteDevices[key.FullUserName] = devicesFound[key.FullUserName];
            }
        }

        public PdeDeviceProxy GetRemoteDevice(string fullUserName)
        {
            return remoteDevices.ContainsKey(fullUserName) ? remoteDevices[fullUserName] : null;
        }

        public PdeDeviceProxy GetDevice(PdeDeviceKey key, PdeDeviceAccessMode mode)
        {
            // Offline and remote devices are looked up in separate dictionaries; either returns
            // null for an unknown key.
            if (mode == PdeDeviceAccessMode.OFFLINE)
                return GetOfflineDevice(key);
            return GetRemoteDevice(key.FullUserName);
        }

        /// <summary>
        /// The register model of the device, read from its .db file.
        /// </summary>
        private PdeDevice LoadModel(PdeDeviceKey key)
        {
            // Keys that never went through SetKeyType, such as subordinate keys, get their file
            // name here.
            if (key.DdbFileName == null)
                key.DdbFileName = DbFileName(key);
            if (key.DdbFileName == null)
                throw new PdeUnknownDeviceException("No device database for device " + key.FullName);

            PdeDevice dev = null;
            PdeDbImageReader reader = new PdeDbImageReader(dbPath + key.DdbFileName);
            // The reader fills dev through the ref parameter, and the reader is closed before the
            // key is attached.
            reader.OpenDevice(ref dev);
            reader.CloseDevice();
            dev.Key = key;
            return dev;
        }

        /// <summary>
        /// The proxy of the device with its own register model, for one screen: a clone of
        /// the remote device's proxy (invalidated with it), or, offline, a new offline device.
        /// </summary>
        public PdeDeviceProxy LoadDeviceObject(PdeDeviceKey key, PdeDeviceAccessMode mode)
        {
            PdeDeviceProxy proxy;
            if (mode == PdeDeviceAccessMode.OFFLINE)
            {
                // A new offline proxy is not stored here; AddOfflineDevice does that.
                proxy = new PdeOfflineDevice(key);
            }
            else
            {
                proxy = GetRemoteDevice(key.FullUserName);
                if (proxy == null)
                    throw new PdeUnknownDeviceException("Device not found: " + key.FullUserName);
                // Each screen gets a clone carrying its own model, with the revalidation handler
                // subscribed on the clone.
                proxy = proxy.CloneProxy();
                proxy.ValidateProxy += new PdeDeviceProxy.ValidateProxyHandler(RevalidateProxy);
            }
            // The model is attached in both modes, so offline proxies also get registers.
            proxy.Device = LoadModel(key);
            return proxy;
        }

        /// <summary>
        /// Reads the device's registers from the EEPROM image file of its key.
        /// </summary>
        public PdeDevice LoadOfflineDevice(PdeDeviceKey key, PdeDeviceProxy proxy, int ntPort)
        {
            // Reads into the proxy's existing model, so the proxy must already hold one, as
            // LoadDeviceObject gives it; DeviceLoacation here names the image file.
            PdeDevice dev = proxy.Device;
            IDeviceReader reader = PdeIDeviceAccessFactory.GetBinDeviceReader(key.DeviceLoacation, key, ntPort);
            PdeDeviceAccessStatus status = reader.OpenDevice(ref dev);
            reader.CloseDevice();
            if (status != PdeDeviceAccessStatus.SUCESS)
            {
                // Ids appear in hex, as in device 8606, revision BA.
                throw new PdeDeviceEepromException("Unable to read " + key.DeviceLoacation + " as an image of the " +
                    key.PciDeviceId.ToString("X") + "-" + key.PciRevision.ToString("X") + ": " + status.ToString());
            }
            return dev;
        }

        public void AddOfflineDevice(PdeDeviceKey key, PdeDeviceProxy proxy, bool clone, bool replace)
        {
            // The first proxy stored under a name is kept unless replace is true.
            if (offlineDevices.ContainsKey(key.FullUserName) && !replace)
                return;
            // With clone set, the stored proxy is the result of CloneProxy rather than the
            // caller's object.
            offlineDevices[key.FullUserName] = clone ? proxy.CloneProxy() : proxy;
        }

        public PdeDeviceProxy GetOfflineDevice(PdeDeviceKey key)
        {
            return offlineDevices.ContainsKey(key.FullUserName) ? offlineDevices[key.FullUserName] : null;
        }

        /// <summary>
        /// The proxy of function 0 of the chip whose DMA function the key names.
        /// </summary>
        public PdeDeviceProxy GetDmaDevice(PdeDeviceKey key)
        {
            foreach (PdeDeviceKey k in remoteDeviceKeys)
            {
                // Only remote devices are searched: the first one on the same host, bus and slot
                // with function 0, in discovery order.
                if (k.DeviceLoacation == key.DeviceLoacation && k.PciBus == key.PciBus && k.PciSlot == key.PciSlot && k.PciFunction == 0)
                    return remoteDevices[k.FullUserName];
            }
            return null;
        }
    }
}
