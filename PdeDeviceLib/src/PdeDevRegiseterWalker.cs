/*
 * Abstract base for walking a device's registers one at a time, with events that report status
 * text and percent done. Assigning Device runs Initialize and then ResetWalk, so a derived walker
 * starts over whenever its target changes. MoveNext advances the walk, and the Current properties
 * here return null, zero or all ones until a subclass overrides them.
 */
using System.Collections.Generic;
using TorraZo;
using PdeUtilities;

namespace PdeDeviceLib
{
    public abstract class PdeDevRegiseterWalker
    {
        public delegate void ProcessingStatusChanged(string status);
        public delegate void ProcessingPercentChanged(int percent);

        private ProcessingStatusChanged statusChanged;
        /// <summary>
        /// Subscribing and unsubscribing lock the instance; PostStatusMessage and
        /// PostPercentMessage raise these events.
        /// </summary>
        public event ProcessingStatusChanged StatusChanged { add { lock (this) statusChanged += value; } remove { lock (this) statusChanged -= value; } }

        private ProcessingPercentChanged percentChanged;
        public event ProcessingPercentChanged PercentChanged { add { lock (this) percentChanged += value; } remove { lock (this) percentChanged -= value; } }


        protected PdeDeviceProxy device;
        public virtual PdeDeviceProxy Device {
            get { return device; }
            set 
            { 
                // The device is stored before Initialize and ResetWalk, so both can read it.
                device = value;

                Initialize();
                ResetWalk();
            }
        }

        protected PdeDeviceProxy dmaProxy;
        public PdeDeviceProxy DMAProxy
        {
            get { return dmaProxy; }
            set { dmaProxy = value; }
        }

        protected uint regIndex;

        protected const int REGISTER_SIZE = 4;

        public enum DEVICE_PORT
        {
            /// <summary>
            /// Several names share a value: the three ALL_PORTS names are -1, and both PLL ports
            /// are 66.
            /// </summary>
            ALL_PORTS = -1, DENEB_ALL_PORTS = -1, MIRA_ALL_PORTS = -1,
            DENEB_DMA_PORT = 65, DENEB_PLL_PORT = 66, MIRA_PLL_PORT = 66
        }

        protected int portMask;
        protected bool continueWalkOnTimeOut;

        /// <summary>
        /// Assigning through the Device setter runs the virtual Initialize and ResetWalk before any
        /// derived constructor body. A portMask of -1 equals DEVICE_PORT.ALL_PORTS.
        /// </summary>
        public PdeDevRegiseterWalker(PdeDeviceProxy devProxy)
        {
            Device = devProxy;
            statusChanged = null;
            percentChanged = null;
            portMask = -1;
        }

        /// <summary>
        /// Leaves device null and does not call Initialize or ResetWalk, so Device must be assigned
        /// before walking.
        /// </summary>
        public PdeDevRegiseterWalker()
        {
            portMask = -1;
        }

        public abstract bool MoveNext();

        public abstract void ResetWalk();

        public abstract void RefreshRegisters();

        public virtual uint[] RegisterList
        {
            get { return null; }
            set { }
        }

        public virtual List<PdeDevRegister> PdeDevRegisterList
        {
            get { return null; }
            set { }
        }

        public virtual PdeDevRegister Current
        {
            get { return null; }
        }

        public virtual int CurrentIndex
        {
            get { return 0; }
        }

        public virtual uint CurrentValue
        {
            get { return 0xFFFFFFFF; }
        }

        public virtual PdeDevPort CurrentPort
        {
            get { return null; }
        }

        public virtual PdeDevRegister CurrentRemote
        {
            get { return null; }
        }

        public virtual uint CurrentAddress
        {
            get { return regIndex; }
        }

        public virtual int PercentDone
        {
            get { return 0; }
        }

        public virtual int PortMask
        {
            get { return portMask; }
            set { portMask = value; }
        }

        public virtual bool ContinueWalkOnTimeOut
        {
            get { return continueWalkOnTimeOut; }
            set { continueWalkOnTimeOut = value; }
        }

        protected virtual void PostStatusMessage(string msg)
        {
            // Does nothing when no handler is subscribed.
            if (statusChanged != null)
            {
                statusChanged(msg);
            }
        }

        protected virtual void PostPercentMessage(int percent)
        {
            if (percentChanged != null)
            {
                percentChanged(percent);
            }

        }

        protected virtual void Initialize()
        {
        }

    }
}
