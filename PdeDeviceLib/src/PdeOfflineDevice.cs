using PdeUtilities;

namespace PdeDeviceLib
{
    //
    //Class representing the DeviceProxy when no connection to a remote HW exist
    //
    public class PdeOfflineDevice : PdeDeviceProxy
    {
        //Constructor
        public PdeOfflineDevice(PdeDeviceKey key)
            : base(key)
        {
            // Marks this proxy as having no hardware connection.
            accessMode = PdeDeviceAccessMode.OFFLINE;
        }
        
    }
}
