/*
 * Serializable pair of integer bounds. Range is High minus Low, so bounds 0x13 and 0x10 give 3,
 * not the inclusive count 4.
 */
using System;
using System.Xml.Serialization;

namespace PdeDeviceLib {
    [Serializable]
    public class PdeAddrRange {
        public int RangeHigh;
        public int RangeLow;
        public PdeAddrRange(int High,int Low) { RangeHigh = High; RangeLow = Low; }
        public int Range {
            get { return RangeHigh - RangeLow; }
        }
    }//class
}//namespace
