/*
 * Keeps a running 32-bit CRC over register values, fed one 32-bit word at a time from the most
 * significant bit down. The state starts at 0xffffffff, is updated in place by each add and is
 * returned after it; no method here resets it.
 */
using System.Xml.Serialization;

namespace PdeDeviceLib {
    public class PdeEepromCrcCalculator {
        uint crcValue;
        uint crcPoly;

        public PdeEepromCrcCalculator() {
            this.crcValue = 0xffffffff;
            this.crcPoly = 0xdb710641;
        }
        public uint AddToCalculation(PdeDevRegister reg) {
            DoCalculation(reg.GetValue());
            return this.crcValue;
        }
        public uint AddToCalculation(uint value) {
            DoCalculation(value);
            return this.crcValue;
        }
        void DoCalculation(uint value) {
            uint y = 0;

            // In each of the 32 steps the state's top bit is compared with the next data bit
            // (value shifted left by i). On a mismatch the polynomial is XORed in after the state
            // shifts left.
            for (int i = 0; i < 32; i++) {
                uint M = 0x80000000;
                y = (this.crcValue ^ (value << i)) & M;
                y = (y != 0) ? (this.crcPoly) : 0;
                this.crcValue = (this.crcValue << 1) ^ y;
            }
        }
        public uint CrcValue { get { return this.crcValue; } }
    }//class
}//namespace
