/*
 * Hosts two tabs, one with a receive-equalization status form and one with a transmit-equalization
 * data form, for a device loaded from a device key. Construction builds the controls, binds the
 * device, then runs InitializeForm. InitializeForm writes each station's CMU0 bank through
 * AHBWrite and sets bit 8 of memory-mapped register 0x350. Only after that do both child forms
 * read from the shared deviceProxy. RefreshForm repeats the child reads without the register
 * writes.
 */
using System.ComponentModel;
using System.Windows.Forms;
using PdeUtilities;
using PdeManager;
using System.Drawing;
using PdeDeviceLib;



namespace EvriDex
{
    public class PecEqDataMainTab : PecUserFormControl 
    {
        #region Windows designer code




        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl rxEqTabControl;
        private System.Windows.Forms.TabPage rxEqTabPage;
        private System.Windows.Forms.TabPage txEqTabPage;
        private PecRxEqStatusForm pecRxEqStatusForm1;
        private PecTxEqDataForm pecTxEqDataForm1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.rxEqTabControl = new System.Windows.Forms.TabControl();
            this.rxEqTabPage = new System.Windows.Forms.TabPage();
            this.txEqTabPage = new System.Windows.Forms.TabPage();
            this.pecRxEqStatusForm1 = new EvriDex.PecRxEqStatusForm();
            this.pecTxEqDataForm1 = new EvriDex.PecTxEqDataForm();
            this.rxEqTabControl.SuspendLayout();
            this.rxEqTabPage.SuspendLayout();
            this.txEqTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // rxEqTabControl
            // 
            this.rxEqTabControl.Controls.Add( this.rxEqTabPage );
            this.rxEqTabControl.Controls.Add( this.txEqTabPage );
            this.rxEqTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rxEqTabControl.Font = new System.Drawing.Font( "Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.rxEqTabControl.Location = new System.Drawing.Point( 0, 0 );
            this.rxEqTabControl.Name = "rxEqTabControl";
            this.rxEqTabControl.SelectedIndex = 0;
            this.rxEqTabControl.Size = new System.Drawing.Size( 636, 474 );
            this.rxEqTabControl.TabIndex = 0;
            // 
            // rxEqTabPage
            // 
            this.rxEqTabPage.Controls.Add( this.pecRxEqStatusForm1 );
            this.rxEqTabPage.Font = new System.Drawing.Font( "Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.rxEqTabPage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.rxEqTabPage.Location = new System.Drawing.Point( 4, 23 );
            this.rxEqTabPage.Name = "rxEqTabPage";
            this.rxEqTabPage.Padding = new System.Windows.Forms.Padding( 3 );
            this.rxEqTabPage.Size = new System.Drawing.Size( 628, 447 );
            this.rxEqTabPage.TabIndex = 0;
            this.rxEqTabPage.Text = "Rx Eq Data";
            this.rxEqTabPage.UseVisualStyleBackColor = true;
            // 
            // txEqTabPage
            // 
            this.txEqTabPage.Controls.Add( this.pecTxEqDataForm1 );
            this.txEqTabPage.Font = new System.Drawing.Font( "Courier New", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.txEqTabPage.Location = new System.Drawing.Point( 4, 23 );
            this.txEqTabPage.Name = "txEqTabPage";
            this.txEqTabPage.Padding = new System.Windows.Forms.Padding( 3 );
            this.txEqTabPage.Size = new System.Drawing.Size( 628, 447 );
            this.txEqTabPage.TabIndex = 1;
            this.txEqTabPage.Text = "Tx Eq Data";
            this.txEqTabPage.UseVisualStyleBackColor = true;
            // 
            // pecRxEqStatusForm1
            // 
            this.pecRxEqStatusForm1.BackColor = System.Drawing.Color.White;
            this.pecRxEqStatusForm1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pecRxEqStatusForm1.Location = new System.Drawing.Point( 3, 3 );
            this.pecRxEqStatusForm1.Name = "pecRxEqStatusForm1";
            this.pecRxEqStatusForm1.ParentUserForm = null;
            this.pecRxEqStatusForm1.Size = new System.Drawing.Size( 622, 441 );
            this.pecRxEqStatusForm1.TabIndex = 0;
            // 
            // pecTxEqDataForm1
            // 
            this.pecTxEqDataForm1.BackColor = System.Drawing.Color.White;
            this.pecTxEqDataForm1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pecTxEqDataForm1.Location = new System.Drawing.Point( 3, 3 );
            this.pecTxEqDataForm1.Name = "pecTxEqDataForm1";
            this.pecTxEqDataForm1.ParentUserForm = null;
            this.pecTxEqDataForm1.Size = new System.Drawing.Size( 622, 441 );
            this.pecTxEqDataForm1.TabIndex = 0;
            // 
            // PecEqDataMainTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add( this.rxEqTabControl );
            this.Name = "PecEqDataMainTab";
            this.Size = new System.Drawing.Size( 636, 474 );
            this.rxEqTabControl.ResumeLayout( false );
            this.rxEqTabPage.ResumeLayout( false );
            this.txEqTabPage.ResumeLayout( false );
            this.ResumeLayout( false );

        }

        #endregion
        
        
        
        
        /// <summary>
        /// Base address per station index, added to the access-control register offset in AHBWrite,
        /// so station indexes run 0 to 2.
        /// </summary>
        private uint[] StationBaseAddresses = new uint[] { 0x000000, 0x008000, 0x010000 };


        public PecEqDataMainTab( PdeDeviceKey deviceKey )
        {

            InitializeComponent();

            // SetDevice must come before InitializeForm, which reads deviceProxy.
            SetDevice( PdeMgrFactory.GetFactory().DeviceManager.LoadDeviceObject( deviceKey, devMode ) );
            InitializeForm();

        }


		public void InitializeForm()
		{			
			uint num = deviceProxy.GetNumStations();

			for (int stationIndex = 0; stationIndex < num; stationIndex++)
			{
				uint station = StationBaseAddresses[stationIndex];

				// quadSel 0 to 3 fits the two bits at 21 and 22 of the command word.
				for (uint quadSel = 0; quadSel <= 3; quadSel++)
				{
					AHBWrite(quadSel, AHB_BANKS.CMU0, station, 0x0B, 0x0000); // Out of Reset
				}
			}
        
            uint mmapRegVal = deviceProxy.ReadMmapRegisterDirect( 0x350 );
            // Read-modify-write keeps the register's other bits and forces only bit 8 on.
            mmapRegVal |= (uint)( 1 << 8 );
            deviceProxy.WriteMmapRegister( 0x350, mmapRegVal );


			pecRxEqStatusForm1.InitializeForm( deviceProxy );
			pecTxEqDataForm1.InitializeForm( deviceProxy );
		}

		/// <summary>
		/// Reads the EQ values of the device again (the screen chosen again).
		/// </summary>
		public override void RefreshForm()
		{
			pecRxEqStatusForm1.InitializeForm( deviceProxy );
			pecTxEqDataForm1.InitializeForm( deviceProxy );
		}

        /// <summary>
        /// Packs one write into a single word: bit 23 set, quadSel from bit 21, mod from bit 17,
        /// register masked to 9 bits at bits 8-16, value masked to 8 bits at bits 0-7. For quadSel
        /// 2, register 0x0B and value 0 the word is 0xC00B00 plus mod shifted by 17. A value of
        /// 0x1234 would be cut to 0x34.
        /// </summary>
        public void AHBWrite(uint quadSel, AHB_BANKS mod, uint stationBaseAddr, uint register, uint value)
        {
            uint ahbMemAccessCntlRegVal = 0;

            ahbMemAccessCntlRegVal |= 0x1 << 23;	// Set MEMWR
            ahbMemAccessCntlRegVal |= quadSel << 21;

            ahbMemAccessCntlRegVal |= (uint)mod << 17;
           
            register &= 0x1FF;
            ahbMemAccessCntlRegVal |= register << 8;

            value &= 0xFF;
            ahbMemAccessCntlRegVal |= (uint)value;

            deviceProxy.WriteMmapRegister(stationBaseAddr + PdeCommons.AHB_ACCESS_CONTROL_REG, ahbMemAccessCntlRegVal);
        }


    }

}
