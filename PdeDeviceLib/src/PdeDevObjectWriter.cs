/*
 * Writes a fixed-width text table of registers to a caller-supplied StreamWriter, framed by '+'
 * borders. Each row is padded to the given width and wrapped as +row+; a row longer than the width
 * is not cut, so it sticks out past the border. Registers print in array order with a running hex
 * index, and null entries still use up an index. In verbose mode each register is followed by one
 * row per bit field.
 */
using System;
using System.IO;

namespace PdeDeviceLib {
    public class PdeDevObjectWriter {
        /// <summary>
        /// The caller owns this writer; nothing in this class closes or flushes it.
        /// </summary>
        StreamWriter sw;
        public PdeDevObjectWriter(StreamWriter writer){
            sw = writer;
        }
        /*
         * - Used only for listing
         * */
        public void WriteRegisterList(PdeDevRegister [] registerList, int width, bool verbose) {
            String dash = "-";
            String space = " ";
            String line = "";
            String line2 = "";
            int regCount = 0;

            // The top border is width dashes between two '+', matching the closing border written
            // at the end.
            sw.WriteLine("+{0}+", dash.PadRight(width,'-'));
            sw.WriteLine("+{0}+", space.PadRight(width, ' '));
            sw.WriteLine("+{0}+", space.PadRight(width, ' '));
            // The title is formatted here but written only after the next blank row, so three
            // blank rows come before it.
            line = String.Format("        Registers Expanded");
            sw.WriteLine("+{0}+", space.PadRight(width, ' '));
            line2 = String.Format("+{0}+", line.PadRight(width, ' '));
            sw.WriteLine(line2);
            regCount = 0;

            // Labels are padded to eight characters to line up with the eight-digit hex columns
            // below. The leading space matches the one-character marker that starts each data row.
            line = String.Format(" {0}  {1}  {2}  {3}  {4}  {5}  {6} {7}",
                "index".PadRight(8, ' '),
                "Id".PadRight(8, ' '),
                "Port".PadRight(8, ' '),
                "PortAddr".PadRight(8, ' '),
                "MM Addr".PadRight(8, ' '),
                "Range".PadRight(8, ' '),
                "Value".PadRight(8, ' '),
                "Name".PadRight(8,' '));
            sw.WriteLine("+{0}+", space.PadRight(width, ' '));
            line2 = String.Format("+{0}+", line.PadRight(width, ' '));
            sw.WriteLine(line2);

            sw.WriteLine("+{0}+", space.PadRight(width, ' '));

            foreach (PdeDevRegister r in registerList) {
                if (r != null) {
                    // An asterisk in the first column marks power-management registers.
                    String rType = (r.PowerManagementRegister)?"*":" ";
                    // GetAddress returns object, so this unboxing cast needs the boxed value to be
                    // exactly a uint; any other boxed type throws InvalidCastException.
                    uint recAddr = (uint)r.GetAddress();
                    // Names over 50 characters are cut to their first 50, which keeps Substring
                    // below inside the string; for example, a 62-character name prints 50.
                    int length = ((r.Name.Length) > 50) ? 50 : r.Name.Length;
                    PdeAddressRange range = r.GetAddressRange();
                    // Shown as [High:Low], for example [31:0]. PadRight only widens the text to
                    // eight characters and does not truncate longer text.
                    string rangeString = "[" + range.High + ":" + range.Low + "]";
                   
                    line = String.Format("{0}{1}  {2}  {3}  {4}  {5}  {6}  {7}  {8}",
                        rType,
                        regCount.ToString("X").PadLeft(8, '0'),
                        r.Id.ToString("X").PadLeft(8, '0'),
                        r.Port.ToString("X").PadLeft(8, '0'),
                        recAddr.ToString("X").PadLeft(8, '0'),
                        r.AbsoluteAddress.ToString("X").PadLeft(8, '0'),
                        rangeString.PadRight(8, ' '),
                        r.GetValue().ToString("X").PadLeft(8, '0'),
                        r.Name.Substring(0, length));
                }else {
                    // A null slot still prints its index, so the numbering stays equal to array
                    // positions.
                    line = " " + regCount.ToString("X").PadLeft(8, '0') + "  null";
                }
                line2 = String.Format("+{0}+", line.PadRight(width, ' '));
                sw.WriteLine("{0}", line2);
                regCount++;
                if (r != null) {
                    // Bit fields are expanded only in verbose mode. Each is an indented row with
                    // "------->" in place of the index and blank port and address columns.
                    if (verbose) {
                        foreach (PdeDevBitFeild bf in r.BitFeildList) {
                            // The range is the field's own bit span, for example [7:0], and its
                            // value is already shifted down to bit 0 by the field's GetValue.
                            PdeAddressRange range = bf.GetAddressRange();
                            string rangeString = "[" + range.High + ":" + range.Low + "]";
                            int length = ((bf.Name.Length) > 50) ? 50 : bf.Name.Length;
                            line = String.Format("{0}{1}  {2}  {3}  {4}  {5}  {6}  {7}  {8}",
                                " ",
                                ">".PadLeft(8, '-'),
                                bf.Id.ToString("X").PadLeft(8, '0'),
                                " ".PadLeft(8, ' '),
                                " ".PadLeft(8, ' '),
                                " ".PadLeft(8, ' '),
                                rangeString.PadRight(8, ' '),
                                bf.GetValue().ToString("X").PadLeft(8, '0'),
                                bf.Name.Substring(0, length));
                            line2 = String.Format("+{0}+", line.PadRight(width, ' '));
                            sw.WriteLine("{0}", line2);
                        }
                    }//if(verbose)
                }//if (r!=null)
            }//foreach
            // Two blank rows and a dashed border close the table, mirroring the header.
            sw.WriteLine("+{0}+", space.PadRight(width, ' '));
            sw.WriteLine("+{0}+", space.PadRight(width, ' '));
            sw.WriteLine("+{0}+", dash.PadRight(width, '-'));
        }
    }//class: PdeDevObjectWriter
}//namespace: PdeDeviceLib
