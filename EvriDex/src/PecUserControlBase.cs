using System.ComponentModel;
using System.Windows.Forms;

using PdeDeviceLib;

namespace EvriDex
{
    /// <summary>
    /// Base of every control of the editor: the screens (PecUserFormControl) and the
    /// parts they are built from (register tables, EEPROM header, tool windows).
    /// A part knows the screen it belongs to and through it the device.
    /// </summary>
    public class PecUserControlBase : UserControl
    {
        #region Members
        /// <summary>
        /// The screen this control is part of; null for a screen or a tool window.
        /// </summary>
        private PecUserFormControl parentUserForm;

        /// <summary>
        /// The device setting this control edits (designer value of the operator panels).
        /// </summary>
        private PecOperatorType operatorType;

        /// <summary>
        /// Register address, first bit and number of bits of the edited setting.
        /// </summary>
        private uint regAddress;
        /// <summary>
        /// The edited field starts at bit BitBase and is BitRange bits wide, so BitBase 4 with
        /// BitRange 3 covers bits 4 to 6. Neither value is range-checked here.
        /// </summary>
        private int bitBase;
        private int bitRange;

        /// <summary>
        /// Kind of the control (designer value).
        /// </summary>
        private PecTypes.PexUserControlTypes controlType;
        #endregion Members

        /// <summary>
        /// The Windows Forms designer needs a parameterless constructor to create the control.
        /// </summary>
        public PecUserControlBase()
        {
        }

        #region Properties
        /// <summary>
        /// The screen this control is part of.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PecUserFormControl ParentUserForm
        {
            // Being hidden from the designer and not serialized, this is never set from designer
            // code and must be assigned at run time.
            get { return parentUserForm; }
            set { parentUserForm = value; }
        }

        public PecOperatorType OperatorType
        {
            get { return operatorType; }
            set { operatorType = value; }
        }

        public uint RegAddress
        {
            get { return regAddress; }
            set { regAddress = value; }
        }

        public int BitBase
        {
            get { return bitBase; }
            set { bitBase = value; }
        }

        public int BitRange
        {
            get { return bitRange; }
            set { bitRange = value; }
        }

        public PecTypes.PexUserControlTypes ControlType
        {
            get { return controlType; }
            set { controlType = value; }
        }

        /// <summary>
        /// The device of the screen this control is part of; null if there is none.
        /// </summary>
        [Browsable(false)]
        public virtual PdeDeviceProxy Device
        {
            get
            {
                // A screen or tool window has no parent form, so it gets null here unless it
                // overrides Device; callers must check for null.
                if (parentUserForm != null)
                {
                    return parentUserForm.DeviceProxy;
                }
                return null;
            }
        }
        #endregion Properties
    }
}
