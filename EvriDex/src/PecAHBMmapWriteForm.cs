/*
 * Hosts one PecAHBProgramInterface panel for writing AHB memory-mapped registers of a single
 * device. The constructor builds the controls, loads the device object from the manager factory
 * and then initializes the panel with this form, the AHB memory-mapped operation and deviceProxy.
 * WriteMmapRegisters sends offset/value pairs to the device one at a time, in list order.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Globalization;
using PdeUtilities;

namespace EvriDex
{
    public class PecAHBMmapWriteForm : PecUserFormControl
    {
        private System.ComponentModel.IContainer components;
        private PecAHBProgramInterface pecAHBProgramInterface;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pecAHBProgramInterface = new PecAHBProgramInterface();
            this.SuspendLayout();
            // 
            // pecAHBProgramInterface
            //
            this.pecAHBProgramInterface.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pecAHBProgramInterface.Location = new System.Drawing.Point(0, 3);
            this.pecAHBProgramInterface.Name = "pecAHBProgramInterface";
            this.pecAHBProgramInterface.Size = new System.Drawing.Size(610, 259);
            this.pecAHBProgramInterface.TabIndex = 0;
            // 
            // PecAHBMmapWriteForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pecAHBProgramInterface);
            this.Name = "PecAHBMmapWriteForm";
            this.Size = new System.Drawing.Size(613, 271);
            this.ResumeLayout(false);
        }

        /// <PecSummary>
        /// Contructor for AHB Mmap Write Form
        /// </PecSummary>
        public PecAHBMmapWriteForm(PdeDeviceLib.PdeDeviceKey deviceKey)
            : base()
        {
            // Must run first so the panel exists before InitializeForm configures it.
            InitializeComponent();
            SetDevice(PdeManager.PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject(deviceKey, devMode));
            // Runs after SetDevice because it passes deviceProxy on to the panel.
            InitializeForm();
        }
        
        /// <PecSummary>
        /// Loops through the offset list and calls WriteMmapRegister function for
        /// each one, i.e. writes them sequentially
        /// </PecSummary>
        /// <param name="offsetDataList">List of offset value pairs being written to the target</param>
        public void WriteMmapRegisters(List<PdeNameValuePair> offsetDataList)
        {
            for (int i = 0; i < offsetDataList.Count; i++)
            {
                PdeNameValuePair offsetData = offsetDataList[i];
                // The name is parsed as bare hex, so "1F" gives offset 31; "0x1F" throws
                // FormatException, ending the loop after earlier pairs were already written.
                uint offset = uint.Parse(offsetData.Name, NumberStyles.HexNumber);
                uint dat32 = (uint)offsetData.Value;
                deviceProxy.WriteMmapRegister(offset, dat32);
            }
        }

        public void InitializeForm()
        {
            pecAHBProgramInterface.InitializeForm(
                this,
                PdeManager.DeviceOperations.AHBMemoryMappedInterface,
                deviceProxy);
        }
    }
}
