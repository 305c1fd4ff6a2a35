

/*
 * Two data holders. PecViewInfo carries a view type, name and device type through plain
 * properties. PecDeviceInfo maps device type values to a fixed list of nine device names.
 */
namespace EvriDex.PecInfo
{
    public class PecViewInfo
    {

        //-------------------------------------------
        // private fields
        //-------------------------------------------
        private PEC_VIEW_TYPE PecViewType;
        private string PecViewName;
        private PEC_DEVICE_TYPE PecDeviceType;

        //-------------------------------------------
        // constructor
        //-------------------------------------------
        public PecViewInfo()
        {

        }

        public PEC_VIEW_TYPE ViewType
        {
            get { return PecViewType; }
            set { PecViewType = value; }
        }

        public string ViewName
        {
            get { return PecViewName; }
            set { PecViewName = value; }
        }

        public PEC_DEVICE_TYPE DeviceType
        {
            get { return PecDeviceType; }
            set { PecDeviceType = value; }
        }

    }


    // class defines all the properties of the PEX853x devices
    public class PecDeviceInfo
    {
        private string[] DeviceNames;

        public PecDeviceInfo()
        {
            // This order must match the integer values of PEC_DEVICE_TYPE, since GetDeviceName
            // indexes by them.
            DeviceNames = new string[] { "PEX8532AA", "PEX8532BA", "PEX8532BB", "PEX8524AA", "PEX8524BA", 
                                         "PEX8524BB", "PEX8516AA", "PEX8516BA", "PEX8516BB" };
        }

        public string[] DeviceNameList
        {
            // Returns the internal array itself, so a caller's changes show in later lookups.
            get { return DeviceNames; }
        }

        public string GetDeviceName( PEC_DEVICE_TYPE DeviceType )
        {
            return DeviceNames[(int)DeviceType];
        }

        public string GetDeviceNameAt( int At )
        {
            // An index outside 0 to 8 throws IndexOutOfRangeException.
            return DeviceNames[At];
        }

        public int GetNumDevices()
        {
            return DeviceNames.Length;
        }



    }

}
