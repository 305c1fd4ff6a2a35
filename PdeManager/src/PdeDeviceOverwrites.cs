using System;
using PdeUtilities;
using PdeDeviceLib;

namespace PdeManager
{
    /// <summary>
    /// Writes the given device id and revision into the header registers of a loaded device model,
    /// choosing the registers by family. Only the family, the special flag and, for Draco and
    /// Deneb, the device id decide which registers are written.
    /// </summary>
    public class PdeDeviceOverwrites
    {
        private UInt32 deviceId;
        private UInt32 revision;
        private PdeDeviceFamily family;
        private Boolean isSpecialDevice;


        /*----------------------------------------------------------*/
        public PdeDeviceOverwrites(UInt32 deviceId,UInt32 revision, PdeDeviceFamily family)
        {
            this.deviceId = deviceId;
            this.revision = revision;
            this.family=family;
        }
        
        // Special Device
        public PdeDeviceOverwrites(UInt32 deviceId,UInt32 revision, PdeDeviceFamily family, Boolean isSpecialDevice)
        {
            this.deviceId = deviceId;
            this.revision = revision;
            this.family=family;
            this.isSpecialDevice=isSpecialDevice;
        }

        private delegate void OverwriteHandler(PdeDevice device);
        
        public void OverwriteData(PdeDevice device)
        {
            OverwriteHandler overwriteFunction;
            
            switch(this.family) 
            {
                case PdeDeviceFamily.AltairDeviceFamily:
                case PdeDeviceFamily.AltairXLDeviceFamily:
                    overwriteFunction=new OverwriteHandler(OverwriteAltair);
                    break;
                case PdeDeviceFamily.DenebDeviceFamily:
                    overwriteFunction=new OverwriteHandler(OverwriteDeneb);
                    break;
                case PdeDeviceFamily.SiriusDeviceFamily:
                    overwriteFunction=new OverwriteHandler(OverwriteSirius);
                    break;
                case PdeDeviceFamily.CygnusDeviceFamily:
                    overwriteFunction=new OverwriteHandler(OverwriteCygnus);
                    break;
                case PdeDeviceFamily.DracoDeviceFamily:
                    overwriteFunction=new OverwriteHandler(OverwriteDraco);
                    break;
                case PdeDeviceFamily.MiraDeviceFamily:
                    // isSpecialDevice is read only for Mira, and the three-argument constructor
                    // leaves it false.
                    if (isSpecialDevice) {
                        overwriteFunction=new OverwriteHandler(OverwriteMiraSpecial);
                    }
                    else {
                        overwriteFunction=new OverwriteHandler(OverwriteMira);
                    }
                    break;
                default:
                    // Families not listed leave the device untouched.
                    return;
            }
            
            overwriteFunction(device);
        }

        /*
         * Overwrite a list of registers with specifed value.
         */
        private void Overwrite(UInt32[] offsetArr, String[] bitrangeArr, PdeDevice device,UInt32 baseOffset)
        {

            for (int i=0;i<offsetArr.GetLength(0);i++)
            {
                PdeDevRegister register;
                UInt32 val;
                UInt32 mask;

                // Only the low bound of "hi:lo" is read, and the high bound is ignored.
                // bitrangeArr needs at least as many entries as offsetArr.
                string offsetARange=bitrangeArr[i];
                string[] bitArr=offsetARange.Split(':');
                int startBit=int.Parse(bitArr[1]);
                register=device.GetRegister(offsetArr[i]+baseOffset);

                // Offsets the model lacks are skipped. With start bit 16, the OR sets the upper
                // half to all ones so that the AND can leave exactly the device id there, while
                // the low 16 bits are kept. For example, 0x12345678 with id 0x8747 becomes
                // 0xFFFF5678, the mask is 0x8747FFFF, and the result is 0x87475678. Id bits above
                // 15 shift out.
                if(register!=null) {
                    val=register.GetValue();
                    val |=0xffff0000;
                    mask=((UInt32)deviceId<<startBit)|0x0000FFFF;
                    val &=mask;
                    register.SetValue(val);
                } 
            }
        }
        
        /*
         * Overwrite a list of Legacy registers with specifed value.
         */
        private void Overwrite_Legacy(UInt32[] offsetArr, String[] bitrangeArr, PdeDevice device,UInt32 baseOffset)
        {

            // Same as Overwrite, but finds the registers through GetRegister_Legacy.
            for (int i=0;i<offsetArr.GetLength(0);i++)
            {
                PdeDevRegister register;
                UInt32 val;
                UInt32 mask;

                string offsetARange=bitrangeArr[i];
                string[] bitArr=offsetARange.Split(':');
                int startBit=int.Parse(bitArr[1]);
                register=device.GetRegister_Legacy(offsetArr[i]+baseOffset);

                if(register!=null) {
                    val=register.GetValue();
                    val |=0xffff0000;
                    mask=((UInt32)deviceId<<startBit)|0x0000FFFF;
                    val &=mask;
                    register.SetValue(val);
                } 
            }
        }
        
        /*---------------------------------------------------*/
        // For special/exemption devices.
        //
        protected void OverwriteMiraSpecial(PdeDevice device)
        {
            UInt32[] funcArr={0x1};
            UInt32 regOffset=0x108;
            // The revision goes in bits 31:24, the device id from bit 8 up, and 0x10 in the low
            // byte, e.g. revision 0x02 with id 0x8747 gives 0x02874710. The other families build
            // the same value.
            UInt32 val=revision<<24| this.deviceId<<8|0x10;
            
            // Port1
            UInt32[] offsetArr={0x0};
            String[] bitrangeArr={"31:16"};
            
            // Primary and secondary devide Id.
            Overwrite_Legacy(offsetArr,bitrangeArr, device,funcArr[0]*PdeCommons.PORT_WIDTH);
            
            // Only function 1 is written, through the legacy lookup. Its 0x108 register must
            // exist, since it is used without a null check.
            for (int i=0;i<funcArr.GetLength(0);i++)
            {
                PdeDevRegister deviceIdRegister=device.GetRegister_Legacy(regOffset+funcArr[i]*PdeCommons.PORT_WIDTH);
                deviceIdRegister.SetValue(val);
            }
            
        }

        /*---------------------------------------------------*/
        // For rmc-1-mira/rmb-1-mira.
        //
        protected void OverwriteMira(PdeDevice device)
        {
            UInt32[] funcArr={0x0}; // Uses only function 0
            UInt32 regOffset=0x108;
            UInt32 val=revision<<24| this.deviceId<<8|0x10;
            
            // Port1
            UInt32[] offsetArr={0x0,0xa8,0x958};
            String[] bitrangeArr={"31:16","31:16","31:16"};
            
            // Primary and secondary devide Id.
            Overwrite(offsetArr,bitrangeArr, device,funcArr[0]*PdeCommons.PORT_WIDTH);
            
            // The 0x108 register of function 0 must exist, because it is not null-checked.
            for (int i=0;i<funcArr.GetLength(0);i++)
            {
                PdeDevRegister deviceIdRegister=device.GetRegister(regOffset+funcArr[i]*PdeCommons.PORT_WIDTH);
                deviceIdRegister.SetValue(val);
            }
            
        }
        
        /*---------------------------------------------------*/
        // For dr-1-draco.
        //
        protected void OverwriteDraco(PdeDevice device)
        {
            // Holds function 0 and the two NT ports. Base offsets are the port number times
            // PORT_WIDTH.
            UInt32[] funcArr={0x0,
                              device.NTVirtualPort,
                              device.NTLinkPort};
            UInt32 regOffset=0x108; 
            // Device Info: two registers in offset of 0x108
            // Address: 0xDID<<16+0xrev<<8+ven
            UInt32 val=revision<<24| this.deviceId<<8|0x10;
            
            // Func 0 of PCIe block has Pci Type0 header
            UInt32[] offsetArr={0x0,0xa8,0x958};
            String[] bitrangeArr={"31:16","31:16","31:16"};
            
            // Primary and secondary devide Id.
            Overwrite(offsetArr,bitrangeArr, device,funcArr[0]*PdeCommons.PORT_WIDTH);

            /*---------------------------------------------------*/
            // pass through mode
            //
            if(deviceId!=0x8747 
                &&deviceId!=0x8408
                &&deviceId!=0x8416) {

                UInt32[] PTOffsetArr={0x0,
                                   0x2c,
                                   0xa8,
                                   0x958}; // Header Type offset
                String[] PTBitrangeArr={"31:16","31:16","31:16","31:16"};

                // for Ntlink and Ntvirtual ports
                Overwrite(PTOffsetArr,PTBitrangeArr, device,
                        funcArr[1]*PdeCommons.PORT_WIDTH);
                Overwrite(PTOffsetArr,PTBitrangeArr, device,
                        funcArr[2]*PdeCommons.PORT_WIDTH);
            }
            /*--------------End of Tmode process---------------------*/
            // Assign ID to Primary and Secondary Bus of NTLink<->NTVirtual
            // register 0x108
            for (int i=0;i<funcArr.GetLength(0);i++)
            {
                PdeDevRegister deviceIdRegister=device.GetRegister(regOffset+funcArr[i]*PdeCommons.PORT_WIDTH);
                
                // Ports without a 0x108 register are skipped.
                if(deviceIdRegister!=null) {
                    deviceIdRegister.SetValue(val);
                }
            }
        }

        /*---------------------------------------------------*/
        // For rmc-1-cygnus.
        //
        protected void OverwriteCygnus(PdeDevice device)
        {
            // Unlike Draco, the NT port headers are always written here, and the third function 0
            // offset is 0xb78 rather than 0x958.
            UInt32[] funcArr={0x0,
                              device.NTVirtualPort,
                              device.NTLinkPort};
            UInt32 regOffset=0x108; // Device Info 
            // Address: 0xDID<<16+0xrev<<8+ven
            UInt32 val=revision<<24| this.deviceId<<8|0x10;
        
            // Func 0 has Pci Type0 header versus Type1 for NTV/NTL so offsets differ
            UInt32[] offsetArr={0x0,0xa8,0xb78};
            String[] bitrangeArr={"31:16","31:16","31:16"};
            Overwrite(offsetArr,bitrangeArr, device,funcArr[0]*PdeCommons.PORT_WIDTH);


            // Type1 header in type0 pciconfig mode
            // register address=2c, BIST
            UInt32[] PTOffsetArr={0x0,
                               0x2c,
                               0xa8,
                               0xb78};
            String[] PTBitrangeArr={"31:16","31:16","31:16","31:16"};
            Overwrite(PTOffsetArr,PTBitrangeArr, device,
                    funcArr[1]*PdeCommons.PORT_WIDTH);
            Overwrite(PTOffsetArr,PTBitrangeArr, device,
                    funcArr[2]*PdeCommons.PORT_WIDTH);
            // End pci config header
            // Assign ID to Primary and Secondary Bus of NTLink<->NTVirtual
            for (int i=0;i<funcArr.GetLength(0);i++)
            {
                // All three ports must have a 0x108 register, since none is null-checked.
                PdeDevRegister deviceIdRegister=device.GetRegister(regOffset+funcArr[i]*PdeCommons.PORT_WIDTH);
                // register 0x108 for Func0, NTV, and NTL override
                deviceIdRegister.SetValue(val);
            }
        }
        
        /*---------------------------------------------------*/
        // For dr2-srefl-sirius-v2-cygnus.
        protected void OverwriteSirius(PdeDevice device)
        {
            // The index order matters. Entries 0 and 1 get the function 0 header offsets and
            // entries 2 and 3 the NT ones. Entry 4 (0x41) is written only for DMA devices, because
            // the final loop stops one short of it.
            UInt32[] funcArr={0x0,
                              0x40,//Func0 dma instance 0
                              device.NTVirtualPort,
                              device.NTLinkPort,
                              0x41}; // func(device) 1 dma instance 0 if not xilinx
            UInt32 regOffset=0x108;
            UInt32 val=revision<<24| this.deviceId<<8|0x10;
          
            // Func 0 and 1 are same for Sirius/Cygnus
            UInt32[] offsetArr={0x0,0xa8,0x958};
            String[] bitrangeArr={"31:16","31:16","31:16"};
            Overwrite(offsetArr,bitrangeArr, device,funcArr[0]*PdeCommons.PORT_WIDTH);
            Overwrite(offsetArr,bitrangeArr, device,funcArr[1]*PdeCommons.PORT_WIDTH);

            // Type1 header in type0 pciconfig mode
            // There are 3 registers needed 0x2c, 0xa8, 0x958
            // from reg doc to write back the deviceId override
            UInt32[] PTOffsetArr={0x0,
                               0x2c,
                               0xa8,
                               0x958};
            String[] PTBitrangeArr={"31:16","31:16","31:16","31:16"};
            Overwrite(PTOffsetArr,PTBitrangeArr, device,
                    funcArr[2]*PdeCommons.PORT_WIDTH);
            Overwrite(PTOffsetArr,PTBitrangeArr, device,
                    funcArr[3]*PdeCommons.PORT_WIDTH);

            if(device.IsDmaDevice) {
                // All sirius (and related devices) that have ids >169 in
                // section 2.6 of regdoc also share same
                // dma device readback behavior which is unique from
                // draco etc.
                // All devices override in the same
                // way to read back a non-zero deviceid, but xilinx
                // devices do not. Xilinx devices are not in the catalog,
                // so dma type is always Actel here
                // there are 3 registers that get written back here:
                // 0x2c, 0xa8 and 0x108
                    UInt32[] DMAOffsetArr={0x0,
                                       0x2c,
                                       0xa8};
                    // Four ranges are given for three offsets. The loop follows offsetArr, so the
                    // last range is unused.
                    String[] DMABitrangeArr={"31:16","31:16","31:16","31:16"};
                    // For Dma channels in read and write
                    Overwrite(DMAOffsetArr,DMABitrangeArr, device,
                            funcArr[4]*PdeCommons.PORT_WIDTH);
                    // Function 0x41 must have a 0x108 register, since it is not null-checked.
                    PdeDevRegister deviceIdRegister=device.GetRegister(regOffset+funcArr[4]*PdeCommons.PORT_WIDTH);
                    deviceIdRegister.SetValue(val);
            }

            // Assign ID to Primary and Secondary Bus of NTLink<->NTVirtual
            // Note NTV/NTL registers are only 0x108 for this family
            for (int i=0;i<funcArr.GetLength(0)-1;i++)
            {
                // Registers must exist for functions 0 and 0x40 and for both NT ports, because
                // none is null-checked.
                PdeDevRegister deviceIdRegister=device.GetRegister(regOffset+funcArr[i]*PdeCommons.PORT_WIDTH);
                // 0x108
                deviceIdRegister.SetValue(val);
            }
        }
        
        /*---------------------------------------------------*/
        // For rmc-1-deneb.
        
        protected void OverwriteDeneb(PdeDevice device)
        {
            UInt32[] funcArr={0x0,
                              device.NTVirtualPort,
                              device.NTLinkPort};
            UInt32 regOffset=0x108;
            UInt32 val=revision<<24| this.deviceId<<8|0x10;

            // Func 0 has Pci Type0 header versus Type1 for NTV/NTL so offsets differ
            UInt32[] offsetArr={0x0,0xa8,0x958};
            String[] bitrangeArr={"31:16","31:16","31:16"};
            Overwrite(offsetArr,bitrangeArr, device,funcArr[0]*PdeCommons.PORT_WIDTH);

            // Device id 0x8647 skips the NT port headers, while function 0 and 0x108 are still
            // written.
            if(deviceId!=0x8647) {
                // Func 0 has Pci Type0 header versus Type1 for NTV/NTL so offsets differ

                UInt32[] PTOffsetArr={0x0,
                                   0x2c,
                                   0xa8,
                                   0x958};
                String[] PTBitrangeArr={"31:16","31:16","31:16","31:16"};

                Overwrite(PTOffsetArr,PTBitrangeArr, device,
                        funcArr[1]*PdeCommons.PORT_WIDTH);
                Overwrite(PTOffsetArr,PTBitrangeArr, device,
                        funcArr[2]*PdeCommons.PORT_WIDTH);
            }
            // Assign ID to Primary and Secondary Bus of NTLink<->NTVirtual
            for (int i=0;i<funcArr.GetLength(0);i++)
            {
                PdeDevRegister deviceIdRegister=device.GetRegister(regOffset+funcArr[i]*PdeCommons.PORT_WIDTH);
                if(deviceIdRegister!=null) {
                    deviceIdRegister.SetValue(val);
                }
            }
        }
        
        /*---------------------------------------------------*/
        // For rmc-1-altair.
        
        protected void OverwriteAltair(PdeDevice device)
        {
            // Only function 0 at base 0 is written, with offsets 0x94 and 0xe0 in place of 0xa8
            // and 0x958. The 0x108 register must exist, since it is not null-checked.
            UInt32 regOffset=0x108;
            UInt32 val=revision<<24| this.deviceId<<8|0x10;

            // for func 0
            UInt32[] offsetArr={0x0,0x94,0xe0};
            String[] bitrangeArr={"31:16","31:16","31:16"};

            // Primary and secondary devide Id.
            Overwrite(offsetArr,bitrangeArr, device,0);
            
            PdeDevRegister deviceIdRegister=device.GetRegister(regOffset);
            deviceIdRegister.SetValue(val);
        }
        
    }
}
