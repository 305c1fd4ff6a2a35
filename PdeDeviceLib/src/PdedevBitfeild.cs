/*
 * A bit field is a slice of its parent register's shared 32-bit value, addressed by inclusive high
 * and low bit positions. Reading masks the parent's value and shifts it down. Writing clears the
 * slice in a register word, inserts the new bits and hands the word to the parent. The parent
 * holds the value that counts; the field only caches the last one seen.
 */
using System;
using System.Xml.Serialization;
using PdeUtilities;

namespace PdeDeviceLib {
    [Serializable]
    public class PdeDevBitFeild : PdeDevObject {
        /// <summary>
        /// Used on every read and write. The copy constructor takes a new parent, so a copied field
        /// binds to the register passed in.
        /// </summary>
        PdeDevRegister parentObject;               
        BitAddressRange addressRange;               

        uint feildValue;                    
        uint defaultValue;

        public PdeDevBitFeild(string Name, int Identifier, byte HighAddr, byte LowAddr, uint DefVal, PdeDevRegister Parent) : base(Name, Identifier){
            this.addressRange.High = HighAddr;                  
            this.addressRange.Low = LowAddr;
            this.defaultValue = DefVal;
            this.parentObject = Parent;
            this.feildValue = 0;
            DeviceObjectType = PdeDevObjectType.BitFeild;
        }
        public PdeDevBitFeild(PdeDevBitFeild bf, PdeDevRegister parent):base(bf) {
            this.parentObject = parent;
            this.addressRange.High = bf.addressRange.High;
            this.addressRange.Low = bf.addressRange.Low;
            this.defaultValue = bf.defaultValue;
            this.feildValue = bf.feildValue;
            DeviceObjectType = PdeDevObjectType.BitFeild;
        }

        public override String GetObjectDescCoverDepth() {
            return GetObjectDescCoverFlat();
        }
        /// <summary>
        /// Reads the parent's Id, so the field needs a parent when this runs.
        /// </summary>
        public override String GetObjectDescCoverFlat() {
            String retVal = base.GetObjectDescCoverFlat();
            retVal += String.Format("\tRangeHigh\t:{0}\n\tRangeLow\t:{1}\n\tDefault\t:{2}\n\tParentId\t:{3}|",
                this.addressRange.High, this.addressRange.Low, this.defaultValue, this.parentObject.Id);

            return retVal;
        }

        public uint Default {
            get { return (this.defaultValue); }
        }
        public override uint GetValue() {
            uint regVal = parentObject.SharedRegister;
            uint mask = 0;
            uint value = 1;

            // Builds a mask of ones from Low to High inclusive; for example, High 7 and Low 4 give
            // 0xF0.
            for (int i = addressRange.Low; i < (addressRange.High + 1);i++ ) {
                mask |= (value << i);
            }
            regVal &= mask;

            // Returns the field right-aligned: a parent value of 0xA5 with bits 7..4 yields 0xA.
            feildValue = regVal>>addressRange.Low;

            return this.feildValue;
        }
        /// <summary>
        /// Bits outside the field come from sharedRegister as passed in, not from the parent's
        /// current value.
        /// </summary>
        public void SetValue(UInt32 Val, uint sharedRegister) {
            uint mask = 0;
            uint value = 1;
            uint lValue = 0;

            for (int i = addressRange.Low; i < (addressRange.High + 1); i++) {
                mask |= (value << i);
            }
            // lValue is the mask moved down to bit 0 and drops any bits of Val wider than the
            // field; a 4-bit field turns 0x1F into 0xF.
            lValue = (mask >> addressRange.Low);
            mask = ~mask;
            Val &= lValue;
            this.feildValue = Val;

            Val <<= addressRange.Low;
            // Clears the field's bits, then ORs in the shifted value; word 0xFF, field 7..4 and
            // value 0x3 give 0x3F.
            sharedRegister &= mask;
            sharedRegister |= Val;
            // The parent receives the whole new word along with this field.
            parentObject.SetSharedRegister(this, sharedRegister);
        }
        public override void SetValue(UInt32 Val) {
            // Starts from the parent's current shared value, so other fields keep their bits.
            uint sharedRegister = this.parentObject.SharedRegister;
            SetValue(Val, sharedRegister);
        }

        /// <summary>
        /// Returns this field's bit range boxed as object, not the parent's register address.
        /// </summary>
        public override object GetAddress() {
            return (this.addressRange);
        }

        public override PdeAddressRange GetAddressRange() {
            PdeAddressRange retVal = new PdeAddressRange();
            retVal.High = this.addressRange.High;
            retVal.Low = this.addressRange.Low;
          
            return retVal;
        }
    }//class
}//namespace
