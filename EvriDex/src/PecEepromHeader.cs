/*
 * Shows a two-byte EEPROM header, the signature then the format byte, as hex text boxes, and lets
 * the user edit only the format byte. Setting HeaderData, FormatByteEnabled or EepromFormat
 * redraws both boxes through ShowHeader. Pressing Enter in the format box, or leaving it, runs
 * ApplyFormatText, which parses the text as hex. Invalid or unchanged text just restores the
 * stored value; a new value is stored and HeaderChanged is raised.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using PdeDeviceLib;

namespace EvriDex
{
    /// <summary>
    /// Editor of the header of a variable-address EEPROM: byte 0 is the signature (5Ah),
    /// byte 1 the format byte, which the user may change where the device family has one
    /// (FormatByteEnabled). A change raises HeaderChanged.
    /// </summary>
    public class PecEepromHeader : PecUserControlBase
    {
        public delegate void HeaderValueChanged();

        private HeaderValueChanged headerChanged;
        /// <summary>
        /// The explicit add and remove go through the private delegate, so that ApplyFormatText can
        /// invoke it directly.
        /// </summary>
        public event HeaderValueChanged HeaderChanged
        {
            add { headerChanged += value; }
            remove { headerChanged -= value; }
        }

        private IContainer components = null;
        private Label headerLabel;
        private Label signatureLabel;
        private TextBox signatureTextBox;
        private Label formatLabel;
        private TextBox formatTextBox;

        /// <summary>
        /// The defaults give the boxes something to show before any header is set: 5A and 00.
        /// </summary>
        private byte[] headerData = new byte[] { 0x5A, 0x00 };
        private bool formatByteEnabled;
        private PdeDeviceFamily devFamily = PdeDeviceFamily.InvalidDeviceFamily;

        public PecEepromHeader()
        {
            InitializeComponent();
            formatTextBox.KeyDown += new KeyEventHandler(formatTextBox_KeyDown);
            formatTextBox.Leave += new EventHandler(formatTextBox_Leave);
            ShowHeader();
        }

        #region Properties
        /// <summary>
        /// The header bytes: signature, then the format byte.
        /// </summary>
        public byte[] HeaderData
        {
            get { return headerData; }
            set
            {
                // The value is cloned, so later changes to the caller's array don't alter the
                // header. Null becomes an empty array, shown as an empty signature and format 00.
                headerData = (value != null) ? (byte[])value.Clone() : new byte[0];
                ShowHeader();
            }
        }

        /// <summary>
        /// True if the device family has a format byte the user may edit.
        /// </summary>
        public bool FormatByteEnabled
        {
            get { return formatByteEnabled; }
            set
            {
                formatByteEnabled = value;
                ShowHeader();
            }
        }

        /// <summary>
        /// The format byte (byte 1 of the header).
        /// </summary>
        public byte EepromFormat
        {
            // A header shorter than two bytes reads as format 0.
            get { return (headerData.Length > 1) ? headerData[1] : (byte)0; }
            set
            {
                // A header that is too short is replaced by a two-byte array that keeps byte 0, or
                // uses 5Ah if the header is empty. For example, {} becomes {5A, value} and {7F}
                // becomes {7F, value}. A longer array is written in place, keeping its extra
                // bytes.
                if (headerData.Length < 2)
                {
                    byte[] data = new byte[2];
                    data[0] = (headerData.Length > 0) ? headerData[0] : (byte)0x5A;
                    headerData = data;
                }
                headerData[1] = value;
                ShowHeader();
            }
        }

        /// <summary>
        /// Family of the device whose EEPROM header this is.
        /// </summary>
        public PdeDeviceFamily DevFamily
        {
            get { return devFamily; }
            set { devFamily = value; }
        }
        #endregion Properties

        private void ShowHeader()
        {
            signatureTextBox.Text = (headerData.Length > 0) ? headerData[0].ToString("X2") : "";
            formatTextBox.Text = EepromFormat.ToString("X2");
            // While disabled, the user can't type in the box, so the format byte can then change
            // only through the properties.
            formatTextBox.Enabled = formatByteEnabled;
        }

        /// <summary>
        /// Takes the format byte the user typed; raises HeaderChanged if it changed.
        /// </summary>
        private void ApplyFormatText()
        {
            byte format;
            // Trimmed text is parsed as bare hex: "1f" gives 1Fh, while "" or "G1" fails and the
            // box is reset. MaxLength 2 keeps typed input within a byte.
            if (!byte.TryParse(formatTextBox.Text.Trim(), NumberStyles.HexNumber, null, out format))
            {
                ShowHeader();
                return;
            }
            // Redraws to normalise the text, for example "a" becomes "0A", without raising
            // HeaderChanged.
            if (format == EepromFormat)
            {
                ShowHeader();
                return;
            }
            // The setter stores the byte and redraws the boxes before the event is raised.
            EepromFormat = format;
            if (headerChanged != null)
            {
                headerChanged();
            }
        }

        private void formatTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                ApplyFormatText();
                // Suppressing the key press keeps Enter from reaching the text box after it has
                // been handled.
                e.SuppressKeyPress = true;
            }
        }

        private void formatTextBox_Leave(object sender, EventArgs e)
        {
            // When Enter is followed by leaving the box, the second call sees an unchanged value,
            // so HeaderChanged is raised only once.
            ApplyFormatText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// The signature box is read-only and out of the tab order, which leaves the format box as
        /// the only input.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerLabel = new System.Windows.Forms.Label();
            this.signatureLabel = new System.Windows.Forms.Label();
            this.signatureTextBox = new System.Windows.Forms.TextBox();
            this.formatLabel = new System.Windows.Forms.Label();
            this.formatTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // headerLabel
            // 
            this.headerLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.headerLabel.Location = new System.Drawing.Point(3, 4);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new System.Drawing.Size(110, 20);
            this.headerLabel.Text = "EEPROM Header";
            this.headerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // signatureLabel
            // 
            this.signatureLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.signatureLabel.Location = new System.Drawing.Point(120, 4);
            this.signatureLabel.Name = "signatureLabel";
            this.signatureLabel.Size = new System.Drawing.Size(60, 20);
            this.signatureLabel.Text = "Signature:";
            this.signatureLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // signatureTextBox
            // 
            this.signatureTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.signatureTextBox.Location = new System.Drawing.Point(182, 4);
            this.signatureTextBox.Name = "signatureTextBox";
            this.signatureTextBox.ReadOnly = true;
            this.signatureTextBox.Size = new System.Drawing.Size(30, 20);
            this.signatureTextBox.TabStop = false;
            // 
            // formatLabel
            // 
            this.formatLabel.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.formatLabel.Location = new System.Drawing.Point(225, 4);
            this.formatLabel.Name = "formatLabel";
            this.formatLabel.Size = new System.Drawing.Size(75, 20);
            this.formatLabel.Text = "Format byte:";
            this.formatLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // formatTextBox
            // 
            this.formatTextBox.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.formatTextBox.Location = new System.Drawing.Point(302, 4);
            this.formatTextBox.MaxLength = 2;
            this.formatTextBox.Name = "formatTextBox";
            this.formatTextBox.Size = new System.Drawing.Size(30, 20);
            this.formatTextBox.TabIndex = 0;
            // 
            // PecEepromHeader
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.headerLabel);
            this.Controls.Add(this.signatureLabel);
            this.Controls.Add(this.signatureTextBox);
            this.Controls.Add(this.formatLabel);
            this.Controls.Add(this.formatTextBox);
            this.Name = "PecEepromHeader";
            this.Size = new System.Drawing.Size(600, 28);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
