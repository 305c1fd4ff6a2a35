/*
 * Serializable per-port record pairing attributes with EEPROM and CSR range lists. Both lists
 * start empty; the address mapper fills them and pairs their entries by index.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PdeDeviceLib{
    [Serializable]
    public class PdeDevPortInfo {
        public PdePortAttributes Attributes;
        public List<PdeAddrRange> EepromRangeList;
        public List<PdeAddrRange> CsrRangeList;
        public PdeDevPortInfo(PdePortAttributes Attr){
            Attributes = Attr;
            EepromRangeList = new List<PdeAddrRange>();
            CsrRangeList = new List<PdeAddrRange>();
        }
    }//class
}//namespace
