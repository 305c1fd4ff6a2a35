using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using PdeDeviceLib;
using PdeManager;

namespace EvriDex
{
    /// <summary>
    /// Raised by a screen embedded in another one when its device went away, so that the
    /// top screen can follow the new access mode.
    /// </summary>
    public delegate void InvalidateDeviceHandler(PdeDeviceAccessMode mode);

    /// <summary>
    /// Base of every screen shown in a document tab of the main window: it holds the device
    /// proxy, the register walker and the access modes of the screen, forwards the walker's
    /// status and progress to the main window's status bar and declares what the form
    /// manager and the tool bars ask of every screen (refresh, find, port filter, save).
    /// </summary>
    public class PecUserFormControl : PecUserControlBase
    {
        #region Members
        /// <summary>
        /// The device shown by the screen.
        /// </summary>
        protected PdeDeviceProxy deviceProxy;

        /// <summary>
        /// The walker over the registers shown by the screen.
        /// </summary>
        protected PdeDevRegiseterWalker regWalker;

        /// <summary>
        /// How the screen reaches the device: a live device unless it was opened from a file.
        /// </summary>
        protected PdeDeviceAccessMode devMode = PdeDeviceAccessMode.REMOTE;

        /// <summary>
        /// Which registers the screen reads and writes.
        /// </summary>
        protected PdeRegisterAccessMode regAccessMode = PdeRegisterAccessMode.MEMORY_MAP;

        /// <summary>
        /// Key of the last find, so that a repeated find goes on to the next match.
        /// </summary>
        protected string previousSearchKey = "";

        /// <summary>
        /// The operation the screen performs.
        /// </summary>
        protected DeviceOperations deviceOp = DeviceOperations.None;

        private string formKey;
        /// <summary>
        /// -1 stands for all ports.
        /// </summary>
        private int portMask = -1;
        private int findOptionSelected = (int)PecFormManager.SearchType.MemoryMappedAddress;
        private PdeDocRetriever docRetriever;
        private PdeDeviceAccessType accessType = PdeDeviceAccessType.EEPROM;
        private string fileName = "";
        private bool topForm = true;
        /// <summary>
        /// Forwarding of status and progress is off until a subclass enables it.
        /// </summary>
        private bool statusMessaging;
        private bool progressMessaging;

        /// <summary>
        /// Raised when the device of this screen went away and the screen carries on off-line.
        /// </summary>
        public event InvalidateDeviceHandler TopFormInvalidateDevice;
        #endregion Members

        public PecUserFormControl()
        {
        }

        #region Device
        /// <summary>
        /// Makes the proxy the device of this screen and watches it for going away.
        /// </summary>
        protected void SetDevice(PdeDeviceProxy proxy)
        {
            // The field is set before subscribing because InstantiateDeviceInvalidatedHandler and
            // its overrides read deviceProxy.
            deviceProxy = proxy;
            // Clearing the cached retriever makes DocRetriever build a new one from the new
            // proxy's key on next read; without this the previous device's documentation would
            // still be returned.
            docRetriever = null;
            if (deviceProxy != null)
            {
                // A null proxy subscribes to nothing, so the screen then never switches to
                // off-line by itself.
                InstantiateDeviceInvalidatedHandler();
            }
        }

        /// <summary>
        /// Subscribes to the proxy's DeviceInvalidated event; called by SetDevice before the
        /// screen makes any access to the device.
        /// </summary>
        protected virtual void InstantiateDeviceInvalidatedHandler()
        {
            // An override that does not call this leaves devMode unchanged and
            // TopFormInvalidateDevice unraised when the device goes away.
            deviceProxy.DeviceInvalidated +=
                new PdeDeviceProxy.InvalidDeviceExceptionHandler(deviceProxy_DeviceInvalidated);
        }

        /// <summary>
        /// The device went away: the screen carries on off-line. A top screen tells the user;
        /// an embedded one leaves that to the screen that holds it.
        /// </summary>
        private bool deviceProxy_DeviceInvalidated(string msg)
        {
            // The mode is switched before the modal message box and the event, so handlers and
            // anything run while the box is open already see OFFLINE.
            devMode = PdeDeviceAccessMode.OFFLINE;
            // Only a top screen shows the box, so one device loss gives one message rather than
            // one per embedded screen.
            if (topForm)
            {
                MessageBox.Show(msg + "The screen shows the last values read; it is off-line now.",
                    "Device Not Found", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // No subscriber is attached unless a holding screen handles this one's loss.
            if (TopFormInvalidateDevice != null)
            {
                TopFormInvalidateDevice(PdeDeviceAccessMode.OFFLINE);
            }
            // Always returns true.
            return true;
        }

        /// <summary>
        /// True if the screen has a device that can still be reached (or is off-line).
        /// </summary>
        public bool ValidateDeviceHandle()
        {
            if (deviceProxy == null)
            {
                return false;
            }
            try
            {
                return deviceProxy.ValidateDevice();
            }
            catch (DeviceProxyException)
            {
                return false;
            }
        }

        /// <summary>
        /// The device shown by the screen.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PdeDeviceProxy DeviceProxy
        {
            get { return deviceProxy; }
            // Going through SetDevice means a designer or caller setting the device also resets
            // the documentation lookup and subscribes to device loss.
            set { SetDevice(value); }
        }

        /// <summary>
        /// The device shown by the screen (the same as DeviceProxy).
        /// </summary>
        [Browsable(false)]
        public override PdeDeviceProxy Device
        {
            get { return deviceProxy; }
        }

        public PdeDeviceAccessMode DeviceAccessMode
        {
            // This class only ever moves the mode from its REMOTE default to OFFLINE, never back.
            get { return devMode; }
        }

        public PdeRegisterAccessMode RegisterAccessMode
        {
            get { return regAccessMode; }
        }
        #endregion Device

        #region Status and progress
        /// <summary>
        /// Turns on or off forwarding the walker's status text to the status bar.
        /// </summary>
        protected void EnableStatusMessaging(bool enable)
        {
            statusMessaging = enable;
        }

        /// <summary>
        /// Turns on or off forwarding the walker's progress to the status bar's progress bar;
        /// turning it off hides the progress bar.
        /// </summary>
        protected void EnableProgressMessaging(bool enable)
        {
            progressMessaging = enable;
            // The form manager may not exist yet, so every status-bar access is guarded. Hiding
            // the bar also zeroes it so the next run starts from 0.
            if (!enable && PecFormManager.Mgr != null)
            {
                PecFormManager.Mgr.ProgressBar.ProgressVisible = false;
                PecFormManager.Mgr.ProgressBar.Progress = 0;
            }
        }

        /// <summary>
        /// Handler of PdeDevRegiseterWalker.StatusChanged.
        /// </summary>
        protected void regWalker_StatusChanged(string status)
        {
            // Status updates are dropped while forwarding is off or there is no form manager.
            if (statusMessaging && PecFormManager.Mgr != null)
            {
                PecFormManager.Mgr.ProgressBar.StatusMessage = status;
            }
        }

        /// <summary>
        /// Handler of PdeDevRegiseterWalker.PercentChanged.
        /// </summary>
        protected void regWalker_PercentChanged(int percent)
        {
            // Progress is dropped under the same conditions as status text.
            if (progressMessaging && PecFormManager.Mgr != null)
            {
                PecFormManager.Mgr.SetProgressPercent(percent);
            }
        }

        /// <summary>
        /// Text shown in the status bar while the screen is the active one.
        /// </summary>
        [Browsable(false)]
        public virtual string Status
        {
            // The base screen puts no text in the status bar.
            get { return ""; }
        }
        #endregion Status and progress

        #region Form manager and tool bars
        /// <summary>
        /// Key of the document window showing this screen.
        /// </summary>
        public string FormKey
        {
            get { return formKey; }
            set { formKey = value; }
        }

        /// <summary>
        /// Port shown by the screen, -1 for all ports.
        /// </summary>
        public virtual int PortMask
        {
            get { return portMask; }
            set { portMask = value; }
        }

        /// <summary>
        /// Index of the find option chosen for this screen (PecFormManager.SearchType).
        /// </summary>
        public int FindOptionSelected
        {
            get { return findOptionSelected; }
            set { findOptionSelected = value; }
        }

        /// <summary>
        /// Reads the device again and shows it.
        /// </summary>
        public virtual void RefreshForm()
        {
        }

        /// <summary>
        /// Called before the document window of the screen closes.
        /// </summary>
        public virtual void FormClosingAction()
        {
        }

        /// <summary>
        /// Selects the next register whose description holds the text.
        /// </summary>
        public virtual void selectRegisterInGrid(string description)
        {
        }

        /// <summary>
        /// Selects the next register at the address.
        /// </summary>
        public virtual void selectRegisterInGrid(uint address)
        {
        }

        /// <summary>
        /// Selects the next register whose cell in the grid column holds the address
        /// (PecRegisterTableColumnType.AbsoluteAddress or EepromAddress).
        /// </summary>
        public virtual void selectRegisterInGrid(uint address, uint column)
        {
        }
        #endregion Form manager and tool bars

        #region Registers and saving
        /// <summary>
        /// The walker over the registers shown by the screen.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual PdeDevRegiseterWalker RegWalker
        {
            get { return regWalker; }
            set { regWalker = value; }
        }

        /// <summary>
        /// The registers of the walker's list (what a save writes).
        /// </summary>
        [Browsable(false)]
        public List<PdeDevRegister> RegWalkerList
        {
            get
            {
                if (regWalker != null)
                {
                    return regWalker.PdeDevRegisterList;
                }
                // Null, not an empty list, when there is no walker; callers must check.
                return null;
            }
        }

        /// <summary>
        /// The lines of the text file that a save as .txt writes.
        /// </summary>
        public virtual List<object> DumpData()
        {
            // A new empty list on each call, so a screen that does not override this writes no
            // lines.
            return new List<object>();
        }

        /// <summary>
        /// The kinds of file the screen's device can be saved to.
        /// </summary>
        [Browsable(false)]
        public virtual IEnumerable<PdeDeviceAccessType> AccessTypeList
        {
            get
            {
                if (deviceProxy != null && deviceProxy.AccessTypes != null)
                {
                    return deviceProxy.AccessTypes;
                }
                // An empty array instead of null lets callers enumerate without a null check,
                // whether the device or its list is missing.
                return new PdeDeviceAccessType[0];
            }
        }

        /// <summary>
        /// Applies the edits not yet written before the screen is saved.
        /// </summary>
        public virtual void ApplyPendingOperations()
        {
        }

        /// <summary>
        /// Finds the register documentation of the screen's device.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PdeDocRetriever DocRetriever
        {
            get
            {
                // Built once on first read and cached until SetDevice or the setter replaces it;
                // setting null makes the next read build it again.
                if (docRetriever == null)
                {
                    if (deviceProxy != null && deviceProxy.Key != null)
                    {
                        // A device whose Device is null is treated as not DMA.
                        bool isDma = (deviceProxy.Device != null) && deviceProxy.Device.IsDmaDevice;
                        // The ids go as uppercase hex with no leading zeros and no prefix, e.g. a
                        // revision of 10 gives "A" and 255 gives "FF".
                        docRetriever = new PdeDocRetriever(deviceProxy.Key.PciDeviceId.ToString("X"),
                            deviceProxy.Key.PciRevision.ToString("X"), deviceProxy.NTPort, isDma);
                    }
                    else
                    {
                        // Without a device or key the lookup gets empty ids, port -1 and no DMA;
                        // it stays cached until the device is set again.
                        docRetriever = new PdeDocRetriever("", "", -1, false);
                    }
                }
                return docRetriever;
            }
            set { docRetriever = value; }
        }

        /// <summary>
        /// Where the screen's data comes from (designer value).
        /// </summary>
        public PdeDeviceAccessType AccessType
        {
            get { return accessType; }
            set { accessType = value; }
        }

        /// <summary>
        /// The file the screen's data comes from, if any.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// True for a screen that is a document of its own; false for one embedded in another
        /// screen, which then handles TopFormInvalidateDevice.
        /// </summary>
        public bool TopFrom
        {
            get { return topForm; }
            set { topForm = value; }
        }
        #endregion Registers and saving
    }
}
