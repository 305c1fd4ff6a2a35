namespace PdeManager
{
    using System;

    /// <summary>
    /// PDE object that encapsulates device-specific info
    /// needed for temperature display and error-injection.
    /// </summary>       
    [Serializable]
    public class PdeDeviceInfo
    {
        // CPE parent's device number.
        private int deviceNumber;

        // Function type
        private string deviceFunction;

        // Generic name found in the .bld file that we use
        // as table name.
        private string DeviceName;

        // Port Directions
        protected string[] deviceDirectionStrings;

        // device port operation directions
        protected PdeDeviceLib.DeviceDirection[] deviceDirection;

        // Available revisions per device
        private int[] deviceRevisions;

        // Hidden devices are non-accesible via GUI.  They
        // should still be part of the PDE list so that there
        // may be some hope to manage them remotely.
        private bool hidden;

        // device directories.        
        public bool britetorDevice;
        private string[] dbDeviceFileName;
        private string[] rawdbDeviceFileName;

        // Key: PDE attribute Name, Value = PDE attribute
        private System.Collections.Generic.Dictionary<string, PdeProperties> controlPorpertiesMap;

        // Contains properties for status information for the lanes
        // typically button LED  to indicate status for each lane
        // AND a lane might have more than LED
        private PdeLaneStatusProperties laneStatusProperties;

        /// <summary>
        /// PdeDeviceInfo
        ///     Constructor.
        /// </summary>
        public PdeDeviceInfo()
        {
            // Created here so Dump can iterate the map without a setter call; the setter may still
            // replace it with null.
            controlPorpertiesMap = new System.Collections.Generic.Dictionary<string, PdeProperties>();
        }

        /// <summary>
        /// Get/Set device's physical entry on PCI bus.
        /// </summary>
        public int Number
        {
            get { return deviceNumber; }
            set { deviceNumber = value; }
        }

        /// <summary>
        /// Get/Set logical table name (example AMP, MAC etc.
        /// </summary>
        public string Name
        {
            get { return DeviceName; }
            set { DeviceName = value; }
        }

        /// <summary>
        /// Get/Set type of PDE.
        /// </summary>
        public string Function
        {
            get { return deviceFunction; }
            set { deviceFunction = value; }
        }

        public string[] DeviceDirectionStrings
        {
            get { return deviceDirectionStrings; }
            set
            {
                int i = 0;
                deviceDirectionStrings = value;
                // Replaces the whole direction array, so DeviceDirection stays index-aligned with
                // DeviceDirectionStrings. A null value throws here, before anything is parsed.
                deviceDirection = new PdeDeviceLib.DeviceDirection[deviceDirectionStrings.Length];
                foreach (string devDirStr in deviceDirectionStrings)
                {
                    // Enum.Parse matches names case-sensitively and throws ArgumentException on an
                    // unknown name. The strings are already stored by then and the new array is
                    // only filled up to the failing entry.
                    deviceDirection[i++] = (PdeDeviceLib.DeviceDirection) Enum.Parse(typeof(PdeDeviceLib.DeviceDirection), devDirStr);
                }
            }
        }

        public PdeDeviceLib.DeviceDirection[] DeviceDirection
        {
            // Only filled through DeviceDirectionStrings; the returned array is the stored one, so
            // callers' edits change this object.
            get { return deviceDirection; }
        }

        public int RevisionsPerMode
        {
            // Needs both Revisions and DeviceDirectionStrings set first. Integer division drops
            // any remainder, e.g. 7 revisions over 3 directions gives 2, and zero directions
            // throws DivideByZeroException.
            get { return deviceRevisions.Length / deviceDirection.Length; }
        }

        public string[] RevisionStrings
        {
            get
            {
                string[] strRevisions = new string[deviceRevisions.Length];
                int i = 0;
                foreach (int rev in deviceRevisions)
                {
                    // Hex without a "0x" prefix, e.g. 171 gives "AB"; a negative value prints its
                    // 32-bit two's complement, e.g. -1 gives "FFFFFFFF".
                    strRevisions[i++] = rev.ToString("X").ToUpper();
                }
                return strRevisions;
            }
        }

        public int[] Revisions
        {
            // Returns the stored array, not a copy, so RevisionStrings and RevisionsPerMode see
            // any later edits by callers.
            get { return deviceRevisions; }
            set { deviceRevisions = value; }
        }

        /// <summary>
        /// Cell can be visible or hidden (metal layout perspective).
        /// </summary>
        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; }
        }

        /// <summary>
        /// Get/Set whether this is a BRITETOR device.
        /// </summary>
        public bool BritetorDevice
        {
            get { return britetorDevice; }
            set { britetorDevice = value; }
        }

        public string[] DbDeviceFile
        {
            get { return dbDeviceFileName; }
            set { dbDeviceFileName = value; }
        }

        /// <summary>
        /// Get/Set raw database device file names.
        /// </summary>
        public string[] RawDbDeviceFile
        {
            get { return rawdbDeviceFileName; }
            set { rawdbDeviceFileName = value; }
        }

        /// <summary>
        /// Returns dictionary of available control properties keyed by attribute name.
        /// Note that information contained in this dictionary
        /// is publicly available to client's so that don't try to go overboard with flags
        /// such as visibility, read/write permissions etc.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, PdeProperties> ControlPorpertiesMap
        {
            get { return controlPorpertiesMap; }
            set { controlPorpertiesMap = value; }
        }

        /// <summary>
        /// Always returns null.
        /// <DEPRICATED>
        /// Use DirectionTypes enum class only for iterating the types.
        /// </DEPRICATED>
        /// </summary>
        public object OperationTypes
        {
            get { return null; }
        }

        /// <summary>
        /// Obejct containing lanes status properties; This would be provided by the
        /// client instantiating this class.
        /// </summary>
        public PdeLaneStatusProperties LaneStatusProperties
        {
            get { return laneStatusProperties; }
            set { laneStatusProperties = value; }
        }

        public void Dump()
        {
            System.Console.WriteLine("\n");
            System.Console.WriteLine("/ **** **** **** **** ****\n" +
                                     "  *\n" +
                                     "  *\tDevice Info Entry\n" +
                                     "  *\n" +
                                     "  **** **** **** **** **** /\n");
            System.Console.WriteLine("[Name] :\t\t{0}\n[Number] :\t\t{1}", DeviceName, deviceNumber);

            string strDbfile = null;
            strDbfile = null;
            // Throws if DbDeviceFile was never set. Concatenating onto null treats it as empty, so
            // an empty array prints nothing and each name keeps a trailing space.
            foreach (string s in dbDeviceFileName)
            {
                strDbfile += s + " ";
            }

            System.Console.WriteLine("[Db Device File] :\t{0}", strDbfile);

            string strRev = null;
            // Same here for Revisions; unlike RevisionStrings these are not passed through
            // ToUpper.
            foreach (int rev in deviceRevisions)
            {
                strRev += rev.ToString("X") + " ";
            }

            System.Console.WriteLine("[Revisions] :\t\t{0}", strRev);

            foreach (PdeProperties pdeProperties in controlPorpertiesMap.Values)
            {
                System.Console.WriteLine("[PdeProperties] :");
                pdeProperties.Dump();
            }

            System.Console.WriteLine("");

            // Lane status is supplied by the client and may be absent.
            if (laneStatusProperties != null)
            {
                laneStatusProperties.Dump();
            }
        }
    };
}
