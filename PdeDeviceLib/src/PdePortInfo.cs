/*
 * Holds link and location details for one port: current and maximum link speed and width, maximum
 * payload size, port number and type, bus, slot and function, plus a device handle. One
 * constructor copies these from a BRITETOR_PORT_INFO and the other zeroes them. Every value stays
 * writable through its property afterwards.
 */
using TorraZo;

namespace PdeDeviceLib
{
    public class PdePortInfo
    {
        private byte linkSpeed;
        private byte linkWidth;
        private byte maxLinkSpeed;
        private byte maxLinkWidth;
        private uint maxPayloadSize;
        private byte portNumber;
        private byte portType;
        private uint bus;
        private uint function;
        private uint slot;
        private uint portDeviceHandle;

        //Constructor
        public PdePortInfo(BRITETOR_PORT_INFO pInfo)
        {
            this.bus            = pInfo.Bus;
            function            = pInfo.Function;
            slot                = pInfo.Slot;
            this.linkSpeed      = pInfo.LinkSpeed;
            this.linkWidth      = pInfo.LinkWidth;
            this.maxLinkSpeed   = pInfo.MaxLinkSpeed;
            this.maxLinkWidth   = pInfo.MaxLinkWidth;
            this.maxPayloadSize = pInfo.MaxPayloadSize;
            this.portNumber     = pInfo.PortNumber;
            this.portType       = pInfo.PortType;
        }

        //Constructor
        public PdePortInfo()
        {
            // Chained assignments zero bus, slot and function together, and link speed and width
            // together.
            bus = slot = function = 0;
            this.linkSpeed      = this.linkWidth = 0;
            this.maxLinkSpeed   = 0;
            this.maxLinkWidth   = 0;
            this.maxPayloadSize = 0;
            this.portNumber     = 0;
            this.portType       = 0;
        }

        //Public get/set
        public byte LinkSpeed
        {
            get { return this.linkSpeed; }
            set { this.linkSpeed = value; }
        }

        public byte LinkWidth
        {
            get { return linkWidth; }
            set { this.linkWidth = value; }
        }

        public byte MaxLinkSpeed
        {
            get { return maxLinkSpeed; }
            set { this.maxLinkSpeed = value; }
        }

        public byte MaxLinkWidth
        {
            get { return maxLinkWidth; }
            set { this.maxLinkWidth = value; }
        }
        
        public uint MaxPayloadSize
        {
            get { return maxPayloadSize; }
            set { this.maxPayloadSize = value; }
        }


        public byte PortNumber
        {
            get { return portNumber; }
            set { this.portNumber = value; }
        }
 
        /// <summary>
        /// Stored as a raw byte, so the getter casts back to PORT_TYPE and the setter narrows the
        /// enum to a byte; a stored byte with no matching PORT_TYPE name is still returned as that
        /// number.
        /// </summary>
        public PORT_TYPE PortType
        {
            get { return (PORT_TYPE)portType; }
            set { this.portType = (byte)value; }
        }
        
        public uint Bus
        {
            get { return bus; }
            set { bus = value; }
        }

        public uint Function
        {
            get { return function; }
            set { function = value; }
        }
    
        public uint Slot
        {
            get { return slot; }
            set { slot = value; }
        }

        public uint PortDeviceHandle
        {
            get { return portDeviceHandle; }
            set {portDeviceHandle = value;}
        }
   }
}
