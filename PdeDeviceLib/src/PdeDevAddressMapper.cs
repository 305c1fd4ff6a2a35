using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using PdeUtilities;

namespace PdeDeviceLib {
    /// <summary>
    /// Holds the EEPROM&lt;-&gt;CSR address maps built from the per-port range info, plus the
    /// shadow-register map. EEPROM addresses count 4-byte words and CSR addresses count bytes:
    /// EEPROM word RangeLow + x maps to CSR RangeLow + 4x + port offset.
    /// </summary>
    [Serializable]
    public class PdeDevAddressMapper {
        Dictionary<int, int> eepromToCsrMap;
        Dictionary<int, int> csrToEepromMap;
        Dictionary<int, int> registerShadowMap;
        PdeDeviceKey DeviceKey;
        Dictionary<string, PdeDevPortInfo> portInfoList;
        int eepromChecksumAddr;
        int eepromPmRegBaseAddr;
        int eepromShadowRegBaseAddr;
        public PdeDevAddressMapper(PdeDeviceKey Key)
        {
            DeviceKey = Key;
            eepromToCsrMap = new Dictionary<int, int>();
            csrToEepromMap = new Dictionary<int, int>();
            registerShadowMap = new Dictionary<int, int>();

            portInfoList = new Dictionary<string, PdeDevPortInfo>();
            eepromPmRegBaseAddr = -1;
            eepromShadowRegBaseAddr = -1;
        }

        /// <summary>
        /// Every dictionary is rebuilt from the source, so adding or removing entries in one mapper
        /// leaves the other unchanged.
        /// </summary>
        public PdeDevAddressMapper(PdeDevAddressMapper map) {
            DeviceKey = new PdeDeviceKey(map.DeviceKey);
            eepromToCsrMap = new Dictionary<int, int>(map.eepromToCsrMap);
            csrToEepromMap = new Dictionary<int, int>(map.csrToEepromMap);
            registerShadowMap = new Dictionary<int, int>(map.registerShadowMap);

            portInfoList = new Dictionary<string, PdeDevPortInfo>(map.portInfoList);
            eepromChecksumAddr = map.eepromChecksumAddr;
            eepromPmRegBaseAddr = map.eepromPmRegBaseAddr;
            eepromShadowRegBaseAddr = map.eepromShadowRegBaseAddr;
        }

        /*
         * - The Device Layout is stored in the config file (.cfg).
         * - It holds all information between the EEPROM and CSR spaces for this particular device.
         * - The Port and Offset information is device dependent.
         * - The Mapper builds the EEPROM and CSR offset and range info from the file.
         * - Since the EEPROM accesses are always 4bytes aligned, the range information from the 
         *   config file is divided by 4 to arrive at the actual range in the EEPROM.
         * - The maps are written to a file to help in debugging. The file name is the same as the
         *   device name; dev.map.
         * */
        public void BuildMapsFromPortInfo() {
            // Written to the working directory under the device's full name, replacing any earlier
            // file.
            StreamWriter sw = new StreamWriter(DeviceKey.FullName + ".map");
            
            int csrAddr = -1;
            int eepromAddr = -1;
            // Reset so that the first PM port met sets the base. That port must have at least one
            // EEPROM range, or [0] throws.
            eepromPmRegBaseAddr = -1;
            foreach (PdeDevPortInfo p in this.portInfoList.Values) {
                // Any port whose name contains "DMA" (case-sensitive) is left out of both maps.
                if(p.Attributes.Name.Contains("DMA")) continue;

                if (p.Attributes.PmPort && eepromPmRegBaseAddr == -1) {
                    eepromPmRegBaseAddr = p.EepromRangeList[0].RangeLow;
                }
                for (int j = 0; j < p.EepromRangeList.Count; j++) {
                    try {
                        // CsrRangeList needs at least as many entries as EepromRangeList because
                        // ranges are paired by index. Errors here are written to the .map file and
                        // rethrown.
                        PdeAddrRange csrRange = p.CsrRangeList[j];
                        PdeAddrRange eepnRange = p.EepromRangeList[j];
                        // The CSR range is in bytes and the EEPROM range in words, e.g. CSR 0x3C /
                        // 4 = EEPROM 0x0F, giving 16 entries either way.
                        if (csrRange.Range/4 != eepnRange.Range) {
                            string msg = "CSR to EEPROM mapping range doesn't match." + Environment.NewLine +
                                "CSR Range: " + csrRange.Range.ToString("X").PadLeft(8, '0') +
                                " EEPROM Range" + eepnRange.Range.ToString("X").PadLeft(8, '0') + Environment.NewLine;
                            throw new PdeDevAddressException(msg);
                        }

                        // The bound is inclusive, giving Range + 1 entries. An EEPROM address
                        // mapped twice, even from different ports, aborts the build.
                        for (int x = 0; x <= eepnRange.Range; x++) {
                            eepromAddr = eepnRange.RangeLow + x;
                            csrAddr = csrRange.RangeLow + (x << 2) + p.Attributes.Offset;
                            if (eepromToCsrMap.ContainsKey(eepromAddr)) {
                                string msg = "Address mappped multiple times." + Environment.NewLine +
                                    "EEPROM Address: " + eepromAddr.ToString("X").PadLeft(8, '0') + Environment.NewLine;
                                throw new PdeDevAddressException(msg);
                            }
                            eepromToCsrMap[eepromAddr] = csrAddr;
                        }
                        // PM-port ranges are mapped EEPROM-to-CSR only. CSR lookups never resolve
                        // to them, and EepromOnly reports them as EEPROM-only.
                        if (!p.Attributes.PmPort) {
                            for (int x = 0; x <= csrRange.Range; x += 4) {
                                csrAddr = csrRange.RangeLow + x + p.Attributes.Offset;
                                eepromAddr = eepnRange.RangeLow + (x >> 2);
                                if (csrToEepromMap.ContainsKey(csrAddr)) {
                                    string msg = "Address mappped multiple times." + Environment.NewLine +
                                        "CSR Address: " + csrAddr.ToString("X").PadLeft(8, '0') + Environment.NewLine;
                                    throw new PdeDevAddressException(msg);
                                }
                                csrToEepromMap[csrAddr] = eepromAddr;
                            }
                        }
                    }
                    catch (Exception e) {
                        sw.WriteLine(e.Message);
                        sw.WriteLine("Error mapping: {0}\t-->\t{1}", eepromAddr.ToString("X").PadLeft(4, '0'), csrAddr.ToString("X").PadLeft(8, '0'));
                        // Closed before rethrowing so the partial map file is flushed.
                        sw.Close();
                        throw e;
                    }
                }//for
            }//foreach

            // Dumps both directions. "in 2" marks a value that is not a key of the other map, and
            // "DIFF" marks one that maps back to a different address.
            DumpMapToStream(sw, eepromToCsrMap, "EEP-ADDR", csrToEepromMap, "CRS-ADDR");
            DumpMapToStream(sw, csrToEepromMap, "CRS-ADDR", eepromToCsrMap, "EEP-ADDR");

            sw.Close();
        }

        void DumpMapToStream(StreamWriter tw, Dictionary<int, int> map1, string title1, Dictionary<int, int> map2, string title2) {
            int rightside=-1, leftside =-1;
            tw.WriteLine("{0}  {1}  {2}  {3}","Missing".PadRight(8,' '), title1.PadRight(8,' '), "----->", title2.PadRight(8,' '));
            foreach (KeyValuePair<int, int> kvp in map1) {
                rightside = kvp.Key;
                leftside = kvp.Value;
                string diff = "";
                if (!map2.ContainsKey(leftside)) {
                    diff = "in 2 ";
                }else if (map2[leftside] != rightside) {
                    diff = "DIFF";
                }else {
                    diff = "      ";
                }
                tw.WriteLine("{0}  {1}  {2}  {3}", diff.PadRight(8, ' '), rightside.ToString("X").PadLeft(8, '0'), "----->", leftside.ToString("X").PadLeft(8, '0'));
            }
            // Prints 0 unless CheckSumAddress was set before the build.
            tw.WriteLine("{0}  {1}  {2}  {3}", "    *   ", CheckSumAddress.ToString("X").PadLeft(8, '0'), "----->", "CHECKSUM");
        }

        /*
         * - This function adds the EEPROM address range information to the Port info structure
         * */
        public void AddEepormInfo(PdePortAttributes Attr, int RangeHigh, int RangeLow) {
            PdeDevPortInfo info = null;
            if (portInfoList.ContainsKey(Attr.Name)) {
                info = portInfoList[Attr.Name];
            }
            else {
                info = new PdeDevPortInfo(Attr);
            }
            info.EepromRangeList.Add(new PdeAddrRange(RangeHigh, RangeLow));
            portInfoList[Attr.Name] = info;
        }
        /*
         * - This function adds the CSR address range information to the Port info structure
         * */
        public void AddCsrInfo(PdePortAttributes Attr, int RangeHigh, int RangeLow) {
            PdeDevPortInfo info = null;
            if (portInfoList.ContainsKey(Attr.Name)) {
                info = portInfoList[Attr.Name];
            }
            else {
                info = new PdeDevPortInfo(Attr);
            }
            info.CsrRangeList.Add(new PdeAddrRange(RangeHigh, RangeLow));
            portInfoList[Attr.Name] = info;
        }
        /*
         * - This function inserts the Addresses into the all important shadowing map
         * */
        public void AddShadowAddresses(int addr1, int addr2) {
            registerShadowMap[addr1] = addr2;
            if (eepromShadowRegBaseAddr == -1) {
                eepromShadowRegBaseAddr = addr2;
            }else if(eepromShadowRegBaseAddr < addr1) {
                eepromShadowRegBaseAddr = addr2;
            }
        }

        //This function always return "correct" shadow address
        //Return is based on type- [true- return the eeprom address] [false- return the csr address]
        public int GetShadowAddress(int csrAddr, bool retEepromAddr) {
            int rAddr = -1;
            int eepromAddr = GetEepromAddress(csrAddr);
            if (eepromAddr != -1) {
                int shadowEepromAddr = GetShadowEepromAddr(eepromAddr);
                if (shadowEepromAddr != -1) {
                    if (retEepromAddr) {
                        rAddr = shadowEepromAddr;
                    }
                    else {
                        rAddr = GetCsrAddress(shadowEepromAddr);
                    }
                }
            }
            return rAddr;
        }
        /*
         * - Available to public
         * - Returns the shadow EEPROM address when asked with a valid EEPROM address
         *   If invalid address is asked an invalid address is returned
         * */
        public int GetShadowEepromAddr(int eepromAddr) {
            int retVal = -1;
            if (registerShadowMap.ContainsKey(eepromAddr)) {
                retVal = registerShadowMap[eepromAddr];
            }
            return retVal;
        }
        /*
         * - Must be used with Eeprom Addresses else the returned Addresses will be invalid.
         * - Returns the CSR address associated with the EEPROM address
         * - Used when a EEPROM address is returned from the GetShadowEepromAddr
         * */
        public int GetCsrAddress(int EepromAddress) {
            int csrAddr = -1;
            if (eepromToCsrMap.ContainsKey(EepromAddress)) {
                csrAddr = eepromToCsrMap[EepromAddress];
            }
            return csrAddr;
        }
        /*
         * - Available to public
         * - Returns the EEPROM address when asked with a valid CSR address
         *   If invalid address is asked an invalid address is returned
         * */
        public int GetEepromAddress(int CsrAddress) {
            int retVal = -1;
            if (csrToEepromMap.ContainsKey(CsrAddress)) {
                retVal = csrToEepromMap[CsrAddress];
            }
            return retVal;
        }

        /*
         * Used to convert a port number to a port name.
         * @argument : Integer Port number
         * @returns Returns a String that is the port name asked for
         * */
        public string GetPortName(int PortNum) {
            foreach (PdeDevPortInfo info in portInfoList.Values) {
                if (info.Attributes.Number == PortNum)
                    return info.Attributes.Name;                
            }
            // The first port with a matching number wins. Throws when none matches.
            throw new PdeUtilities.PdeDevPortNotFoundException(this.DeviceKey.PciDeviceId, PortNum);
        }
        /*
         * - NOT IMPLEMENTED
         * - Used for quicker Port determination during CsrAddress to EepromAddress mapping
         * */
        public int GetPortForAbsoluteAddress(int CsrAddr) {
            throw new Exception("Function Not Implemented.");
        }
        /*
         * - Available to public
         * - Returns an enumerator to the EEPROM to CSR map
         * */
        public Dictionary<int, int>.Enumerator EepromEnu { get { return eepromToCsrMap.GetEnumerator(); } }
        /*
         * - Available to public
         * - Returns the start of the power management save registers. 
         * - All PM registers in eeprom are continuous
         * */
        public int CheckSumAddress { get { return eepromChecksumAddr; } set { eepromChecksumAddr = value; } }
        public int EepromPmRegBaseAddr { get { return eepromPmRegBaseAddr; } set { eepromPmRegBaseAddr = value; } }
        public int EepromShadowRegBaseAddr { get { return (eepromShadowRegBaseAddr); } set { eepromShadowRegBaseAddr = value; } }
        /*
         * - Check if the Csr-Eeprom pair is from the EEPROM only
         * parameters: Csr Address
         *             Eeprom Address
         * returns - true if EEPROM only false if regsiter is also from the CSR.
         * */
        public bool EepromOnly(int csrAddr, int eepromAddr) {
            return !csrToEepromMap.ContainsKey(csrAddr) || !(csrToEepromMap[csrAddr] == eepromAddr);
        }
    }//Class:PdeDevAddressMapper
}//Namespace: PdeDeviceLib
