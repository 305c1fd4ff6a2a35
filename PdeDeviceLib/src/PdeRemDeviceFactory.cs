namespace PdeDeviceLib
{
	using TorraZo;
    using PdeUtilities;
    /// <summary>
    /// This is a singleton class which gives rights remote device objects for
    /// a remote for a given key
    /// </summary>
    public class PdeRemDeviceFactory
    {
        /// <summary>
        /// We can make the constructor protected as there is no
        /// need to create an instance ot this class
        /// </summary>
        public static PdeRemDeviceFactory Singleton = new PdeRemDeviceFactory();

        /// <summary>
        /// This is the contructor with default access to allow
        /// for inheritance\
        /// </summary>
        protected PdeRemDeviceFactory()
        {
        }

        /// <summary>
        /// This create a device of the correct type for the remote for the them
        /// key passed in
        /// </summary>
        /// <param name="key">key to be used</param>
        /// <param name="remLib"> Reference to the remote API object</param>
        /// <returns>The device object for this key</returns>
        public PdeRemDevice CreateDevice(uint devHandle, PdeRemLib remLib, PdeDeviceKey key)
        {
            PdeRemDevice deviceProxy = null;

            // Several families share one proxy class, so the family decides the type, not the
            // device itself.
            switch (key.DeviceFamily)
            {
                case PdeDeviceFamily.MiraDeviceFamily:
                    deviceProxy = new PdeMiraRemDevice(devHandle, key, remLib);
                    break;

                case PdeDeviceFamily.CygnusDeviceFamily:
                // Draco devices use the same proxy as Cygnus.
                case PdeDeviceFamily.DracoDeviceFamily:
                    deviceProxy = new PdeCygnusRemDevice(devHandle, key, remLib);
                    break;

                case PdeDeviceFamily.Draco2DeviceFamily:
                    deviceProxy = new PdeDraco2RemDevice(devHandle, key, remLib);
                    break;

                case PdeDeviceFamily.AltairDeviceFamily:
                case PdeDeviceFamily.AltairXLDeviceFamily:
                // Altair, AltairXL, Deneb and Sirius all use the Altair proxy.
                case PdeDeviceFamily.DenebDeviceFamily:
                case PdeDeviceFamily.SiriusDeviceFamily:
                    deviceProxy = new PdeAltairRemDevice(devHandle, key, remLib);
                    break;
				// The SLC bridge family gets the 8111 proxy, which keeps its EEPROM registers
				// ordered by address.
				case PdeDeviceFamily.SlcBridgeDeviceFamily:
					deviceProxy = new Pde8111RemDevice(devHandle, key, remLib);
					break;
				// These families get the plain PdeRemDevice with no family-specific behavior.
				case PdeDeviceFamily.VegaDeviceFamily:
				case PdeDeviceFamily.VegaLiteDeviceFamily:
				case PdeDeviceFamily.PbridgeDeviceFamily:
				case PdeDeviceFamily.PciType0DeviceFamily:
                case PdeDeviceFamily.PciType1DeviceFamily:
                    deviceProxy = new PdeRemDevice(devHandle, key, remLib);
                    break;


                // A family not listed here throws, so this method never returns null; a new family
                // must be added here to be usable.
                default:
                    throw new PdeUnknownDeviceException("Device has variable EEPROMS: " + key.UserName);
            }

            return deviceProxy;
        }
    }
}
