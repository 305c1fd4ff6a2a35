using System;
using System.IO;

using TorraZo;

namespace PdeDeviceLib
{
    /// <summary>
    /// This object handles the identification of a PDE device
    /// It is used in the create of a device object to represent it.
    /// A class factory paradigm is used to construct this class
    /// The factory Function is like this:
    /// PdeDeviceKey pdeDrivkey;
    /// PdeDeviceKey.Factory.CreateKey();
    /// Setting up a key from scratch requires action on the following
    /// members: PciBus,PciDeviceNumber,PciDeviceNumber,PciSlot,PciFunction
    /// DdbFile, DeviceLocation, Direction, IsI2cDevice if Device is an I2C device 
    /// This class has a very similar layout and functionality of the PdeRemKey structure
    /// </summary>
    [Serializable()]
    public class PdeDeviceKey 
    {
        /// <summary>
        /// The simple devices types that are used in a fabric
        /// </summary>
        protected PdeDeviceTypes pdeDevType;

        /// <summary>
        /// This is a list of keys that this key is concerned with
        /// It is currently assumed only one level of subordinates
        /// are possible
        /// </summary>
        protected PdeDeviceKey[] subordinateKeys;

        /// <summary>
        /// The location of device information
        /// This could be the loccation of a file that is the used
        /// to compose the device model
        /// </summary>
        protected string deviceLocation;

        /// <summary>
        /// A name to be used for the user interface, typically
        /// derived from the devoice location
        /// </summary>
        protected string userName;

        /// <summary>
        /// The direcgion of the device, the same device might be in a 
        /// different direction if the position in the fabric changes
        /// </summary>
        protected DeviceDirection direction;

        /// <summary>
        /// The name of the ddb file that might define the 
        /// device model in terms of registers
        /// </summary>
        protected string ddbFileName;

        /// <summary>
        /// The key that defines the identity of this device
        /// </summary>
        protected TorraZo.BRITETOR_DEVICE_KEY britetorDeviceKey;

        /// <summary>
        /// The Britetor family that this device belongs to
        /// </summary>
        protected uint britetorDeviceFamily;

        #region NTPortType
        /// <summary>
        /// The device handle field stays 0 here, while the integer constructors set it to -1.
        /// </summary>
        public PdeNtPortType NTPortType
        {
            get { return this.ntPortType; }
            set { this.ntPortType = value; }
        }
        private PdeNtPortType ntPortType;
        #endregion

        private PdeDeviceFamily family;

        /// <summary>
        /// The DeviceHandle property reads the handle from the BRITETOR key, not from this field;
        /// only the constructors write this field.
        /// </summary>
        private int deviceHandle;//do not handle BRITETOR in this class

        private TorraZo.PCI_DEVICE_TYPE pciType;

        /// <summary>
        /// Every caller gets the same factory instance, created once when KeyFactory is first used.
        /// </summary>
        public static PdeDeviceKey.KeyFactory Factory
        {
            get { return KeyFactory.Singleton; }
        }

        public class KeyFactory
        {
            protected static KeyFactory singleton = new KeyFactory();
            public static KeyFactory Singleton
            {
                get { return singleton; }
            }

            /// <summary>
            /// Protected so only KeyFactory and its subclasses can create further factories.
            /// </summary>
            protected KeyFactory()
            {
            }

            public PdeDeviceKey CreateKey()
            {
                return new PdeDeviceKey();
            }

            /// <summary>
            /// Delegates to the copy constructor, so the same copying rules apply.
            /// </summary>
            public PdeDeviceKey CreateKey(PdeDeviceKey key)
            {
                return new PdeDeviceKey(key);
            }
        }

        public PdeDeviceKey()
        {
            this.britetorDeviceKey = new TorraZo.BRITETOR_DEVICE_KEY();
            this.userName = "Default Device";
            this.direction = DeviceDirection.Regular;
        }

        /// <summary>
        /// Copies the BRITETOR fields one by one into a new key object rather than assigning the
        /// source's key. Subordinate keys, NT port type, PCI type and the BRITETOR family field are
        /// not carried over and start at their defaults.
        /// </summary>
        public PdeDeviceKey(PdeDeviceKey key)
        {
            this.britetorDeviceKey = new TorraZo.BRITETOR_DEVICE_KEY();
            InitBritetorKeyFrom(key.BritetorKey);
            // key.DeviceHandle comes from the source's BRITETOR key, which InitBritetorKeyFrom has
            // already copied.
            this.deviceHandle = key.DeviceHandle;
            this.pdeDevType = key.PdeDevType;
            // Location and DDB file name may be null and are then left null.
            if (key.deviceLocation != null)
            {
                this.deviceLocation = key.deviceLocation.Substring(0, key.deviceLocation.Length);
            }
            this.direction = key.Direction;
            if (key.ddbFileName != null)
            {
                this.ddbFileName = key.ddbFileName.Substring(0, key.ddbFileName.Length);
            }
            // userName has no null check, so the source key must have a user name. Setting
            // DeviceLoacation to null makes it null through Path.GetFileName.
            this.userName = key.userName.Substring(0, key.userName.Length);
            this.family = key.DeviceFamily;

            
        }

        /// <summary>
        /// The int arguments are cast to uint in the property setters. In an unchecked context a
        /// negative value such as -1 is stored as 0xFFFFFFFF.
        /// </summary>
        public PdeDeviceKey(int name, int function, int rev)
        {
            this.deviceHandle = -1;
            this.britetorDeviceKey = new TorraZo.BRITETOR_DEVICE_KEY();
            this.PciDeviceId = name;
            this.PciRevision = rev;
            this.PciFunction = (UInt32)function;
            this.direction = DeviceDirection.Regular;
            this.userName = "Default Device";

        }

        /// <summary>
        /// Same as the three-argument form, except the PCI function keeps the BRITETOR key's
        /// default.
        /// </summary>
        public PdeDeviceKey(int name, int rev)
        {
            this.deviceHandle = -1;
            this.britetorDeviceKey = new TorraZo.BRITETOR_DEVICE_KEY();
            this.PciDeviceId = name;
            this.PciRevision = rev;
            this.direction = DeviceDirection.Regular;
            this.userName = "Default Device";

        }

        /// <summary>
        /// Stores the caller's array itself without copying and replaces any earlier set; null
        /// clears it.
        /// </summary>
        public void AddSubordinateKeys(PdeDeviceKey[] sKeys)
        {
            this.subordinateKeys = sKeys;
        }

        /// <summary>
        /// Requires britetorDeviceKey to exist already; this fills in that object rather than
        /// allocating one.
        /// </summary>
        protected void InitBritetorKeyFrom(TorraZo.BRITETOR_DEVICE_KEY src)
        {
            this.britetorDeviceKey.bus = src.bus;
            this.britetorDeviceKey.slot = src.slot;
            this.britetorDeviceKey.function = src.function;
            this.britetorDeviceKey.VendorId = src.VendorId;
            this.britetorDeviceKey.DeviceId = src.DeviceId;
            this.britetorDeviceKey.SubVendorId = src.SubVendorId;
            this.britetorDeviceKey.SubDeviceId = src.SubDeviceId;
            this.britetorDeviceKey.Revision = src.Revision;
            this.britetorDeviceKey.DeviceNumber = src.DeviceNumber;
            this.britetorDeviceKey.ntPortNum = src.ntPortNum;
            this.britetorDeviceKey.britetorPort = src.britetorPort;
            this.britetorDeviceKey.britetorFamily = src.britetorFamily;
            this.britetorDeviceKey.chipType.dev_type = src.chipType.dev_type;
            this.britetorDeviceKey.chipType.deviceId = src.chipType.deviceId;
            this.britetorDeviceKey.chipType.revisionId = src.chipType.revisionId;
            this.britetorDeviceKey.chipType.type = src.chipType.type;
            this.britetorDeviceKey.chipType.vendorId = src.chipType.vendorId;
            this.britetorDeviceKey.DeviceMode = src.DeviceMode;
            this.britetorDeviceKey.isI2cDevice = src.isI2cDevice;
            this.britetorDeviceKey.deviceHandle = src.deviceHandle;
        }

        public int PciDeviceId
        {
            // The uint id is cast to int, so ids above int.MaxValue read back negative.
            get { return (int)this.britetorDeviceKey.DeviceId; }
            set { this.britetorDeviceKey.DeviceId = (uint)value; }
        }

        public UInt32 PciVendorId
        {
            get { return this.britetorDeviceKey.VendorId; }
            set { this.britetorDeviceKey.VendorId = value; }
        }

        public int PciRevision
        {
            get { return (int)britetorDeviceKey.Revision; }
            set { this.britetorDeviceKey.Revision = (uint)value; }
        }

        public UInt32 PciBus
        {
            get { return this.britetorDeviceKey.bus; }
            set { this.britetorDeviceKey.bus = value; }
        }

        public UInt32 PciDeviceNumber
        {
            get { return this.britetorDeviceKey.DeviceNumber; }
            set { this.britetorDeviceKey.DeviceNumber = value; }
        }

        public UInt32 PciSlot
        {
            get { return this.britetorDeviceKey.slot; }
            set { this.britetorDeviceKey.slot = value; }
        }

        public UInt32 PciFunction
        {
            get { return this.britetorDeviceKey.function; }
            set { this.britetorDeviceKey.function = value; }
        }

        /// <summary>
        /// There is no setter here; the I2C flag changes only through the BRITETOR key.
        /// </summary>
        public bool PciIsI2cDevice
        {
            get { return this.britetorDeviceKey.isI2cDevice; }
        }
        public UInt16 ChipDeviceId
        {
            get { return this.britetorDeviceKey.chipType.deviceId; }
            set { this.britetorDeviceKey.chipType.deviceId = value;  }
        }
        public UInt16 ChipVendorId
        {
            get { return this.britetorDeviceKey.chipType.vendorId; }
            set { this.britetorDeviceKey.chipType.vendorId = value; }
        }
        public byte ChipRevisionId
        {
            get { return this.britetorDeviceKey.chipType.revisionId; }
            set { this.britetorDeviceKey.chipType.revisionId = value; }
        }

        public string BritetorChipType
        {
            // Upper-case hex, zero padded: chip id 0x1A2 with revision 0xB gives "01A2:0B".
            get { return ChipDeviceId.ToString("X").PadLeft(4, '0') + ":" + ChipRevisionId.ToString("X").PadLeft(2, '0');
            }
        }
        public PdeDeviceTypes PdeDevType
        {
            get { return pdeDevType; }
            set { pdeDevType = value; }
        }

        public string FullName
        {
            get
            {
                // No separator or padding: id 0x12 with revision 0x3 gives "123", the same as id
                // 0x1 with revision 0x23.
                return PciDeviceId.ToString("X") + PciRevision.ToString("X");
            }
        }

        public string FullUserName
        {
            get
            {
                // create the full name for the device qualified by location ie the I2C modifier
                string fmt = "[B:{0},S:{1},F:{2}]:[Num:{3}]:[{4}]:[{5}]:[{6}]:[Port:{7}:{8}]";
                string body;
                // "PCI{e}" is passed as an argument, not as part of the format string, so its
                // braces appear literally. The port field pairs the BRITETOR port with the same
                // DeviceNumber shown under Num. Bus 3, slot 0, function 1 and number 5 give
                // "[B:03,S:00,F:01]:[Num:5]:...".
                body = string.Format(fmt, this.PciBus.ToString("X").PadLeft(2, '0'),
                    this.PciSlot.ToString("X").PadLeft(2, '0'),
                    this.PciFunction.ToString("X").PadLeft(2, '0'),
                    this.PciDeviceNumber.ToString("X"),
                    this.deviceLocation,
                    Direction.ToString(),
                    this.IsI2cDevice ? "I2C" : "PCI{e}",
                    this.BritetorKey.britetorPort.ToString("X"), this.BritetorKey.DeviceNumber.ToString("X"));
                return this.FullName + body;
            }
        }

        //Made public to handle PEX ports with not VS ports
        public TorraZo.BRITETOR_DEVICE_KEY BritetorKey
        {
            get { return this.britetorDeviceKey; }
            set { this.britetorDeviceKey = value; }
        }

        public PdeDeviceKey[] SubordinateKeys
        {
            get { return this.subordinateKeys; }
        }

        public string DeviceLoacation
        {
            get { return this.deviceLocation; }
            set
            {
                this.deviceLocation = value;
                // The user name follows the file-name part of the location: "dir\dev.ddb" gives
                // "dev.ddb", and a null location gives null.
                this.userName = Path.GetFileName(DeviceLoacation);
            }
        }

        public string UserName
        {
            get { return this.userName; }
        }

        public DeviceDirection Direction
        {
            get { return this.direction; }
            set { this.direction = value; }
        }

        public string DdbFileName
        {
            get { return this.ddbFileName; }
            set { this.ddbFileName = value; }
        }

        public bool IsI2cDevice
        {
            // Same value as PciIsI2cDevice.
            get { return this.britetorDeviceKey.isI2cDevice; }
        }

        public PdeDeviceFamily DeviceFamily
        {
            get { return family; }
            set { this.family = value; }
        }

        /// <summary>
        /// Handle to operate with this device
        /// </summary>
        public int DeviceHandle { get { return (int)this.britetorDeviceKey.deviceHandle; } }

        /// <summary>
        /// PCI Type for PEX device
        /// </summary>
        public TorraZo.PCI_DEVICE_TYPE PciType
        {
            get { return pciType; }
            set { pciType = value; }
        }
    }
}
