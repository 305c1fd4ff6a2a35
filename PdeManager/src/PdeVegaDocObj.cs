using System;
using System.Collections.Generic;
using PdeUtilities;

namespace PdeManager
{
    /// <summary>
    /// Documentation object of a device: builds the relative URL of the page
    /// that documents a register, "Mode/OFFSET.htm".
    /// </summary>
    [Serializable]
    public class PdeGenericDocObj
    {
        // The values are port numbers: the mode is read from bits 19:12 of the address.
        public enum Modes
        {
            TMode = 0,
            NTVirtual = 16,
            NTLink = 17,
            DMA0 = 33, DMA1 = 34, DMA2 = 35, DMA3 = 36,
            CygNTVirtual1 = 0x3C,
            CygNTLink1 = 0x3D,
            CygNTVirtual = 0x3E,
            CygNTLink = 0x3F,
            NTP2P = 64,
            DMA = 65
        }

        // "Register> OFFSETHEX" of the registers documented apart for the NT modes.
        protected List<string> ntVirtualList = new List<string>();
        protected List<string> ntLinkList = new List<string>();

        public List<string> NTVirtualList
        {
            get { return ntVirtualList; }
            set { ntVirtualList = value; }
        }

        public List<string> NTLinkList
        {
            get { return ntLinkList; }
            set { ntLinkList = value; }
        }
    }

    [Serializable]
    public class PdeVegaDocObj : PdeGenericDocObj
    {
        public virtual string ConstructURL(uint absoluteAddr, Int32 ntport)
        {
            // The low 12 bits give the register offset in hex without leading zeros; for example,
            // 0x11048 gives "48".
            string registerNameHex = (absoluteAddr & 0xFFF).ToString("X");
            string mode = Modes.TMode.ToString();

            // Bits 19:12 give the port; for example, 0x11048 gives 0x11 = 17, which is NTLink.
            switch ((Modes)((absoluteAddr & 0xFF000) >> 12))
            {
                case Modes.NTVirtual:
                    // NT registers fall back to the TMode page unless they are listed, with
                    // entries such as "Register> 48".
                    if (ntVirtualList.Contains("Register> " + registerNameHex))
                        mode = Modes.NTVirtual.ToString();
                    break;
                case Modes.NTLink:
                    if (ntLinkList.Contains("Register> " + registerNameHex))
                        mode = Modes.NTLink.ToString();
                    break;
            }
            // For example, 0x11048 with "Register> 48" in ntLinkList gives NTLink, SLASH,
            // "48.htm".
            return mode + PdeCommons.SLASH + registerNameHex + ".htm";
        }
    }
}
