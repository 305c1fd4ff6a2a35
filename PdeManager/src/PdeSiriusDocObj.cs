/*
 * Extends PdeVegaDocObj with a list of DMA registers and builds a relative help-page path "<mode
 * folder>" + PdeCommons.SLASH + "<hex offset>.htm" for a register address. The mode folder is the
 * mode's name only when that mode's register list contains "Register> " plus the offset; otherwise
 * it is TMode.
 */
using System;
using System.Collections.Generic;
using PdeUtilities;
using PdeDeviceLib;

namespace PdeManager
{
    [Serializable]
    public class PdeSiriusDocObj : PdeVegaDocObj
    {
        #region private
        /// <summary>
        /// Entries are matched as "Register&gt; " followed by the uppercase hex offset. The list is
        /// null until set, so a DMA lookup before then throws.
        /// </summary>
        List<string> dmaList;
        #endregion private

        #region public
        public List<string> DMAList
        {
            get { return dmaList; }
            set { dmaList = value; }
        }

        public string ConstructURL(uint absoluteAddr, int ntport, bool isDma)
        {
            string toRet = null;
            // The low 12 bits are the register offset, written in uppercase hex without leading
            // zeros; for 0x3A04C the offset is 0x04C, giving "4C".
            uint offset = absoluteAddr & 0xFFF;
            String offsetStr = offset.ToString("X");


            String base_reg = offsetStr + ".htm";


            uint mode = 0;
            if (isDma)
            {
                mode = (uint)PdeGenericDocObj.Modes.DMA;
            }
            else
            {
                // Bits 12 to 19 give the mode number, 0 to 255; for 0x3A04C the mode is 0x3A. A
                // number with no matching Modes member takes the default branch.
                mode = absoluteAddr & 0xFF000;
                mode = mode >> 12;
            }
            string modeStr = ((PdeGenericDocObj.Modes)mode).ToString();


            switch ((PdeGenericDocObj.Modes)mode)
            {
                case PdeGenericDocObj.Modes.NTVirtual:
                    if (!ntVirtualList.Contains("Register> " + offsetStr))
                    {
                        // toRet starts as null, and += on a null string yields just the right-hand
                        // text.
                        toRet += PdeGenericDocObj.Modes.TMode.ToString();
                    }
                    else
                    {
                        toRet += modeStr;
                    }
                    break;
                case PdeGenericDocObj.Modes.NTLink:
                    if (!ntLinkList.Contains("Register> " + offsetStr))
                    {
                        toRet += PdeGenericDocObj.Modes.TMode.ToString();
                    }
                    else
                    {
                        toRet += modeStr;
                    }
                    break;
                case PdeGenericDocObj.Modes.DMA:
                    if (!dmaList.Contains("Register> " + offsetStr))
                     {
                          toRet += PdeGenericDocObj.Modes.TMode.ToString();
                     }
                    else
                     {
                         toRet += modeStr;
                     }
                    break;
                // NTP2P and any other mode always map to the TMode folder.
                case PdeGenericDocObj.Modes.NTP2P:
                default:
                    toRet += PdeGenericDocObj.Modes.TMode.ToString();
                    break;
            }
            // For offset "4C" with no matching list entry, the result is "TMode", then
            // PdeCommons.SLASH, then "4C.htm".
            toRet += PdeCommons.SLASH + base_reg;
            return toRet;
        }
        #endregion public
    }
 }
