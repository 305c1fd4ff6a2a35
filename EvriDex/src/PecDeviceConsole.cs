using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using PdeManager;
using PdeDeviceLib;

namespace EvriDex
{
    /// <summary>
    /// This UI allows users to debug device.
    /// </summary>
    public class PecDeviceConsole : PecUserFormControl
    {
        // -----------------------------------------------------------------------
        // Local constants.
        // -----------------------------------------------------------------------
        private static int HistoryListLen = 1024;

        // -----------------------------------------------------------------------
        // Local variables.
        // -----------------------------------------------------------------------
        private System.ComponentModel.IContainer components = null;
        private SplitContainer consoleSpliter;
        private TextBox consoleOutput;
        private TextBox consoleInput;
        private PdeDeviceConsoleMgr consoleMgr;
        private String[] cmdHistoryList;
        private Boolean fromHistory;
        private int nextCommandSlot;
        private int firstCommandSlot;
        private int currentHistoryCommand;

        /// <summary>
        /// Clean-up
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.consoleSpliter = new System.Windows.Forms.SplitContainer();
            this.consoleInput = new System.Windows.Forms.TextBox();
            this.consoleOutput = new System.Windows.Forms.TextBox();
            this.consoleSpliter.Panel1.SuspendLayout();
            this.consoleSpliter.Panel2.SuspendLayout();
            this.consoleSpliter.SuspendLayout();
            this.SuspendLayout();
            // 
            // pecConsoleSpliter
            // 
            this.consoleSpliter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.consoleSpliter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.consoleSpliter.IsSplitterFixed = true;
            this.consoleSpliter.Location = new System.Drawing.Point(0, 0);
            this.consoleSpliter.Margin = new System.Windows.Forms.Padding(0);
            this.consoleSpliter.Name = "consoleSpliter";
            this.consoleSpliter.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // pecConsoleSpliter.Panel1
            // 
            this.consoleSpliter.Panel1.AutoScroll = true;
            this.consoleSpliter.Panel1.BackColor = System.Drawing.Color.AliceBlue;
            this.consoleSpliter.Panel1.Controls.Add(this.consoleInput);
            // 
            // pecConsoleSpliter.Panel2
            // 
            this.consoleSpliter.Panel2.AutoScroll = true;
            this.consoleSpliter.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this.consoleSpliter.Panel2.Controls.Add(this.consoleOutput);
            this.consoleSpliter.Size = new System.Drawing.Size(626, 552);
            this.consoleSpliter.SplitterDistance = 25;
            this.consoleSpliter.SplitterWidth = 1;
            this.consoleSpliter.TabIndex = 0;
            // 
            // pecConsoleInput
            // 
            this.consoleInput.AutoCompleteCustomSource.AddRange(new string[] {
            "rr",
            "rrv",
            "dev",
            "set",
            ""});
            this.consoleInput.CharacterCasing = System.Windows.Forms.CharacterCasing.Lower;
            this.consoleInput.Cursor = System.Windows.Forms.Cursors.Default;
            this.consoleInput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.consoleInput.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.consoleInput.ForeColor = System.Drawing.Color.DarkGreen;
            this.consoleInput.Location = new System.Drawing.Point(0, 0);
            this.consoleInput.Margin = new System.Windows.Forms.Padding(0);
            this.consoleInput.Name = "consoleInput";
            this.consoleInput.Size = new System.Drawing.Size(624, 22);
            this.consoleInput.TabIndex = 1;
            this.consoleInput.WordWrap = false;
            // 
            // pecConsoleOutput
            // 
            this.consoleOutput.BackColor = System.Drawing.Color.AliceBlue;
            this.consoleOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.consoleOutput.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.consoleOutput.ForeColor = System.Drawing.Color.MidnightBlue;
            this.consoleOutput.Location = new System.Drawing.Point(0, 0);
            this.consoleOutput.Margin = new System.Windows.Forms.Padding(2);
            this.consoleOutput.Multiline = true;
            this.consoleOutput.Name = "consoleOutput";
            this.consoleOutput.ReadOnly = true;
            this.consoleOutput.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.consoleOutput.Size = new System.Drawing.Size(624, 524);
            this.consoleOutput.TabIndex = 0;
            this.consoleOutput.WordWrap = false;
            // 
            // PecDeviceConsole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.consoleSpliter);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "PecDeviceConsole";
            this.Size = new System.Drawing.Size(626, 552);
            this.consoleSpliter.Panel1.ResumeLayout(false);
            this.consoleSpliter.Panel1.PerformLayout();
            this.consoleSpliter.Panel2.ResumeLayout(false);
            this.consoleSpliter.Panel2.PerformLayout();
            this.consoleSpliter.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Constructor: a console on the devices found, on the first one.
        /// </summary>
        public PecDeviceConsole()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor: a console on the devices found, on the given one (if not null).
        /// </summary>
        public PecDeviceConsole(PdeDeviceProxy device)
            : base()
        {
            InitializeComponent();

            // Hook sub control events
            consoleInput.KeyPress += new KeyPressEventHandler(consoleInput_KeyPress);
            consoleInput.PreviewKeyDown += new PreviewKeyDownEventHandler(consoleInput_PreviewKeyDown);

            // Initialize the device console controller.
            consoleMgr = new PdeDeviceConsoleMgr(PdeDeviceAccessMode.OFFLINE, false, true, device);
            // Shows whatever the console manager has already produced when it was created.
            consoleOutput.Text += consoleMgr.OutputData;

            // Initialize the command history list.
            firstCommandSlot = 0;
            nextCommandSlot = 0;
            currentHistoryCommand = 0;
            fromHistory = false;
            // The history is a ring of HistoryListLen slots. firstCommandSlot is the oldest stored
            // command, nextCommandSlot is where the next one goes, and currentHistoryCommand is
            // the one Up/Down shows.
            cmdHistoryList = new String[HistoryListLen];
            // With an empty history, Up stays on slot 0 and shows this empty string.
            cmdHistoryList[0] = "";
        }

        /// <summary>
        /// Intercept keys pressed while input textbox has the focus.
        /// We want to be able to manipulate the cursor manually.
        /// 
        /// Note: Required by PEC.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void consoleInput_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            Keys key = e.KeyCode;

            switch (e.KeyCode)
            {
                case Keys.Up:
                    // KeyPress does not fire for the arrow keys, so fromHistory stays set until a
                    // character key, Enter or Escape is pressed.
                    ScrollUpHistoryList();
                    consoleInput.Text = cmdHistoryList[currentHistoryCommand];
                    // Puts the caret after the recalled text.
                    consoleInput.SelectionStart = consoleInput.Text.Length + 1;
                    fromHistory = true;
                    break;
                case Keys.Down:
                    ScrollDownHistoryList();
                    consoleInput.Text = cmdHistoryList[currentHistoryCommand];
                    consoleInput.SelectionStart = consoleInput.Text.Length + 1;
                    fromHistory = true;
                    break;
                case Keys.Escape:
                    consoleInput.Text = "";
                    fromHistory = false;
                    break;
                case Keys.Right:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handle keys pressed while input textbox has focus.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void consoleInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter arrives as '\r'. Any other character clears fromHistory, so an edited recalled
            // command is stored as a new entry.
            if (e.KeyChar == '\r')  // enter key pressed
            {
                try
                {
                    consoleMgr.RunCommand(consoleInput.Text);
                }
                catch (Exception ex)
                {
                    // Only a DeviceProxyException is swallowed here. Every other exception leaves
                    // the handler, so the command is neither stored nor echoed and the input is
                    // kept.
                    Type consoleErrorType = ex.GetType();
                    Type consoleExceptionType = System.Type.GetType("PdeDeviceLib.DeviceProxyException, pde_device_lib");

                    // Fix "pec dev sendslam" console error
                    // On sendslam command a non-fatal exception is thrown which should be displayed (eulerian error etc...)
                    // If this exception isn't handled, than the PEC console re-initializes
                    // This initialization nullifies the bus which would result in other parts of the PEC to crash
                    if (consoleExceptionType.ToString() != consoleErrorType.ToString())
                    {
                        throw ex;
                    }
                }

                // Add to command list when done...
                if (!fromHistory)
                {
                    cmdHistoryList[nextCommandSlot] = consoleInput.Text;
                    MoveNextSlot();
                }
                else
                {
                    fromHistory = false;
                }
                
                // After every Enter, the next Up starts again from the newest command.
                currentHistoryCommand = nextCommandSlot;

                // Echoes the command with a "> " prefix before the manager's output.
                consoleOutput.AppendText("> " + consoleInput.Text + System.Environment.NewLine);
                consoleOutput.AppendText(consoleMgr.OutputData);

                // Moves the caret to the end and scrolls there, so the latest output stays
                // visible.
                consoleOutput.SelectionStart = consoleOutput.Text.Length;
                consoleOutput.ScrollToCaret();

                consoleInput.Text = "";
            }
            else
            {
                fromHistory = false;
            }
        }

        /// <summary>
        /// Adjust the next and first command slots.
        /// </summary>
        private void MoveNextSlot()
        {
            nextCommandSlot += 1;
            // Wraps around, for example 1023 + 1 = 1024, 1024 % 1024 = 0, so the slot becomes 0.
            if (nextCommandSlot % HistoryListLen == 0)
            {
                nextCommandSlot = 0;
            }

            // When the write slot catches up with the oldest entry, that entry is dropped. At most
            // HistoryListLen - 1 commands are kept.
            if (nextCommandSlot == firstCommandSlot)
            {
                firstCommandSlot += 1;
                if (firstCommandSlot % HistoryListLen == 0)
                {
                    firstCommandSlot = 0;
                }
            }
        }

        /// <summary>
        /// Move up the history list.
        /// </summary>
        private void ScrollUpHistoryList()
        {
            // Up stops at the oldest stored command.
            if (currentHistoryCommand == firstCommandSlot)
            {
                return;
            }
            currentHistoryCommand -= 1;
            if (currentHistoryCommand < 0)
            {
                // Wraps from slot 0 to slot 1023.
                currentHistoryCommand = HistoryListLen - 1;
            }
        }

        /// <summary>
        /// Move down the history list.
        /// </summary>
        private void ScrollDownHistoryList()
        {
            if (currentHistoryCommand == nextCommandSlot)
            {
                return;
            }
            int tmpCommandSlot = currentHistoryCommand;
            tmpCommandSlot += 1;
            if (tmpCommandSlot % HistoryListLen == 0)
            {
                tmpCommandSlot = 0;
            }
            // Down stops at the newest stored command and never moves onto the write slot.
            if (tmpCommandSlot == nextCommandSlot)
            {
                return;
            }
            currentHistoryCommand = tmpCommandSlot;
        }

        /// <summary>
        /// Get the device console status.
        /// </summary>
        public override String Status
        {
            get
            {
                return "Device Console";
            }
        }
    }

    /// <summary>
    /// Class DataGridViewImageButtonCell
    /// 
    /// This class allows a datagridview to support a button cell with an image.
    /// </summary>
    public abstract class DataGridViewImageButtonCell : DataGridViewButtonCell
    {
        #region Local Variables
        private bool _enabled;
        private System.Windows.Forms.VisualStyles.PushButtonState _buttonState;

        /// <summary>
        /// Image used for the hot(mouse over) cell state
        /// </summary>
        protected Image _buttonImageHot = null;

        /// <summary>
        /// Image used for the normal cell state
        /// </summary>
        protected Image _buttonImageNormal = null;

        /// <summary>
        /// Image used for the cell disabled state
        /// </summary>
        protected Image _buttonImageDisabled = null;

        private int _buttonImageOffset = 2; //pixels

        /// <summary>
        /// Indicates whether or not we are drawing a dummy button(Used for the PowerBar Modifier)
        /// </summary>
        private bool _isDummyButton = false;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Method called to initialize the cell's state.
        /// </summary>
        public abstract void LoadImages();

        /// <summary>
        /// Constructor including a parameter for specifying
        /// if the current button is a dummy button.
        /// (Used for the PowerBar Modifier)
        /// </summary>
        protected DataGridViewImageButtonCell(bool isDummyButton)
        {
            this._enabled = true;
            this._buttonState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
            this._isDummyButton = isDummyButton;
            // LoadImages is abstract and runs inside this base constructor, before the body of the
            // derived constructor. It may rely only on what is set before that point, such as
            // field initializers.
            LoadImages();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets a flag indicating if the button cell is enabled
        /// </summary>
        public bool Enabled
        {
            get { return this._enabled; }
            set
            {
                this._enabled = value;
                // Enabling always resets the state to Normal, which drops a Hot or Pressed state.
                this._buttonState = value ? System.Windows.Forms.VisualStyles.PushButtonState.Normal : System.Windows.Forms.VisualStyles.PushButtonState.Disabled;
            }
        }

        /// <summary>
        /// Gets or sets a the current cell button state(Hot, Normal, Pressed, etc...)
        /// </summary>
        public System.Windows.Forms.VisualStyles.PushButtonState ButtonState
        {
            get { return this._buttonState; }
            set { this._buttonState = value; }
        }

        /// <summary>
        /// Gets the cell button image based on the current button state.
        /// </summary>
        public Image ButtonImage
        {
            get
            {
                // Pressed, Default and any unlisted state all use the normal image.
                switch (this._buttonState)
                {
                    case System.Windows.Forms.VisualStyles.PushButtonState.Disabled:
                        return this._buttonImageDisabled;
                    case System.Windows.Forms.VisualStyles.PushButtonState.Hot:
                        return this._buttonImageHot;
                    case System.Windows.Forms.VisualStyles.PushButtonState.Normal:
                        return this._buttonImageNormal;
                    case System.Windows.Forms.VisualStyles.PushButtonState.Pressed:
                        return this._buttonImageNormal;
                    case System.Windows.Forms.VisualStyles.PushButtonState.Default:
                        return this._buttonImageNormal;
                    default:
                        return this._buttonImageNormal;
                }
            }
        }

        #endregion

        #region Overriden Paint method

        /// <summary>
        /// Renders the DataGridView Button Cell.  This method is overriden to allow
        /// the ability to paint an image based off of the current cell button state.
        /// </summary>
        protected override void Paint(
            System.Drawing.Graphics graphics,
            System.Drawing.Rectangle clipBounds,
            System.Drawing.Rectangle cellBounds,
            int rowIndex,
            DataGridViewElementStates elementState,
            object value,
            object formattedValue,
            string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // First paint the default background and border
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                SolidBrush BackgroundBrush = new System.Drawing.SolidBrush(cellStyle.BackColor);
                graphics.FillRectangle(BackgroundBrush, cellBounds);
                BackgroundBrush.Dispose();
            }

            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }

            
            // A dummy button paints only background and border.
            if (!this._isDummyButton)
            {
                // Calculate the current bounds of the cell
                Rectangle focusRect = cellBounds;
                // X and Y are the left and top border widths. For a left border of 1 and a top
                // border of 0, the image below lands at (cell X + 3, cell Y + 2).
                Rectangle borders = this.BorderWidths(advancedBorderStyle);
                focusRect.X += borders.X;
                focusRect.Y += borders.Y;
                focusRect.Height -= borders.Height;
                focusRect.Width -= borders.Width;

                // The image is always 16x16 pixels, whatever the cell size.
                Rectangle buttonImageRect = new Rectangle(focusRect.X + this._buttonImageOffset, focusRect.Y + this._buttonImageOffset, 16, 16);
                System.Windows.Forms.ButtonRenderer.IsBackgroundPartiallyTransparent(this.ButtonState);
                System.Windows.Forms.ButtonRenderer.DrawButton(graphics, focusRect, this.ButtonImage, buttonImageRect, false, this.ButtonState);
            }
            
        }

        #endregion
    }
}
