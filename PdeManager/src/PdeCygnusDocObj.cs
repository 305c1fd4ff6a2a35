/*
 * Builds the relative path to a register's HTML documentation page from an absolute address. The
 * low 12 bits name the file and bits 12 to 19 pick a mode folder. NT virtual and NT link registers
 * are sent to their own folders only when they appear in the matching list; every other case uses
 * the TMode folder.
 */
using System;
using System.Windows.Forms;
using PdeUtilities;


namespace PdeManager
{
    [Serializable]
    public class PdeCygnusDocObj : PdeVegaDocObj
    {

        public override string ConstructURL(uint absoluteAddr, Int32 ntport)
        {
            // Starts as null, and concatenating a string onto null gives just that string, so the
            // path begins with the folder name.
            string fullPath = null;

            // Example: address 0x12ABC gives offset 0xABC, file ABC.htm and mode 0x12.
            uint registerOffset = (uint)(absoluteAddr & 0xFFF);
            string registerNameHex = registerOffset.ToString("X");
            string fileName = registerNameHex + ".htm";
            uint mode = (uint)(absoluteAddr & 0xFF000);
            mode >>= 12;

            switch ((PdeGenericDocObj.Modes)mode)
            {

                case PdeGenericDocObj.Modes.CygNTVirtual:
                    // Looked up as the "Register> " prefix plus the uppercase hex offset, with no
                    // leading zeros.
                    if (!ntVirtualList.Contains("Register> " + registerNameHex))
                    {
                        fullPath = fullPath + PdeGenericDocObj.Modes.TMode.ToString();
                    }
                    else
                    {
                        fullPath = fullPath + "NTVirtual";
                    }
                    break;
                case PdeGenericDocObj.Modes.NTP2P:
                    fullPath = fullPath + PdeGenericDocObj.Modes.TMode.ToString();
                    break;
                case PdeGenericDocObj.Modes.CygNTLink:
                    if (!ntLinkList.Contains("Register> " + registerNameHex))
                    {
                        fullPath = fullPath + PdeGenericDocObj.Modes.TMode.ToString();
                    }
                    else
                    {
                        fullPath = fullPath + "NTLink";
                    }
                    break;

                default:
                    fullPath = fullPath + PdeGenericDocObj.Modes.TMode.ToString();
                    break;
            }

            fullPath = fullPath + PdeCommons.SLASH + fileName;
            return fullPath;
        }



    }
}
