/*
 * Models one port of a device as a device object. It keeps a back reference to its parent device,
 * a port number and two address ranges: the port's own address range and a memory-map range. The
 * copy constructor rebuilds both ranges from the source's properties. The description methods
 * render these values into a tab-separated text block.
 */
using System;
using PdeUtilities;


namespace PdeDeviceLib
{
    [Serializable()]
    public class PdeDevPort : PdeDevObject
    {
        private PdeDevice parentObject;

        private PortAddressRange addressRange;

        //Added for maintaining PDEPORT to NTDrv Port Mapping and setting NT BAR 2/3 for remote device
        private PortAddressRange portMemMapRange;

        private int PortNumber;

        public PdeDevPort(string Name, int Identifier, PdeDevice Parent)
            : base(Name, Identifier)
        {
            addressRange = new PortAddressRange();
            portMemMapRange = new PortAddressRange();
            parentObject = Parent;
            // Starts at -1 until Number sets it.
            PortNumber = -1;
            DeviceObjectType = PdeDevObjectType.Port;
        }


        /// <summary>
        /// Fresh range objects are built and filled from the source's properties, so later edits to
        /// the copy's addresses leave the source port unchanged. The parent comes from the argument
        /// rather than from the source, so a copied port can hang under a copied device.
        /// </summary>
        public PdeDevPort(PdeDevPort port, PdeDevice parent)
            : base(port)
        {
            parentObject = parent;
            this.addressRange = new PortAddressRange();
            this.addressRange.High = port.PortAddressHigh;
            this.addressRange.Low = port.PortAddressLow;

            this.portMemMapRange = new PortAddressRange();
            this.portMemMapRange.High = port.PortMemMapHigh;
            this.portMemMapRange.Low = port.PortMemMapBase;

            this.PortNumber = port.PortNumber;
            DeviceObjectType = PdeDevObjectType.Port;
        }

        public UInt32 PortAddressHigh
        {
            get { return this.addressRange.High; }
            set { this.addressRange.High = value; }
        }

        public UInt32 PortAddressLow
        {
            get { return this.addressRange.Low; }
            set { this.addressRange.Low = value; }
        }

        public UInt32 PortMemMapBase
        {
            get { return this.portMemMapRange.Low; }
            set { this.portMemMapRange.Low = value; }
        }

        public UInt32 PortMemMapHigh
        {
            get { return this.portMemMapRange.High; }
            set { this.portMemMapRange.High = value; }
        }


        public int Number
        {
            get { return PortNumber; }
            set { this.PortNumber = value; }
        }

        public override void Hide()
        {
            this.hidden = true;
        }

        public override string GetObjectDescCoverDepth()
        {
            return this.GetObjectDescCoverFlat();
        }

        public override string GetObjectDescCoverFlat()
        {
            string ret = base.GetObjectDescCoverFlat();

            // Reads the parent's Id, so a port built with a null parent cannot produce this
            // description.
            ret += string.Format("\tPort Number\t:{0}\n\tAddressHigh\t:{1}\n\tAddressLow\t:{2}\n\tParentId\t:{3}|",
                this.PortNumber,
                this.PortAddressHigh,
                this.PortAddressLow,
                this.parentObject.Id);


            return ret;
        }
    }
}
