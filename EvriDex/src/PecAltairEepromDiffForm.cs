using System;
using System.Collections.Generic;

using PdeDeviceLib;

namespace EvriDex
{
    /// <summary>
    /// Diff of two variable-address EEPROMs (Altair and later families): each EEPROM holds
    /// a list of registers, so the registers are matched by address. A register that is in
    /// one list only, or whose value differs, gets a row (with "-" for the missing side).
    /// </summary>
    public class PecAltairEepromDiffForm : PecDeviceDiffForm
    {
        public PecAltairEepromDiffForm(PdeDeviceKey key0, PdeDeviceAccessMode mode0, PdeDeviceKey key1, PdeDeviceAccessMode mode1, object offlineData)
            : base(key0, mode0, key1, mode1, offlineData)
        {
            this.Name = "PecAltairEepromDiffForm";
        }

        /// <summary>
        /// The registers of the device's EEPROM, read from the device if it is not a file.
        /// </summary>
        private static List<PdeDevRegister> ReadEepromRegisters(PdeDeviceProxy device)
        {
            PdeEepromRegisterListWalker walker = new PdeEepromRegisterListWalker();
            walker.Device = device;
            // -1 sets every bit of the mask.
            walker.PortMask = -1;
            walker.RefreshRegisters();
            List<PdeDevRegister> registers = new List<PdeDevRegister>();
            while (walker.MoveNext())
            {
                registers.Add(walker.Current);
            }
            return registers;
        }

        /// <summary>
        /// Rows in the order of EEPROM A, then the registers found only in EEPROM B.
        /// </summary>
        protected override void DiffRegisters()
        {
            List<PdeDevRegister> list0 = ReadEepromRegisters(device0);
            List<PdeDevRegister> list1 = ReadEepromRegisters(device1);
            foreach (PdeDevRegister reg0 in list0)
            {
                // Registers are matched by AbsoluteAddress, and the first match in B is taken.
                PdeDevRegister reg1 = list1.Find(delegate(PdeDevRegister r) { return r.AbsoluteAddress == reg0.AbsoluteAddress; });
                if (reg1 != null)
                {
                    // Removing the match keeps it from pairing again with another register of A at
                    // the same address. It also leaves list1 holding only registers found in B
                    // alone.
                    list1.Remove(reg1);
                }
                // If the register is missing from B, the row gets a null B side. A register
                // present in both with equal values gets no row.
                if (reg1 == null || reg0.GetValue() != reg1.GetValue())
                {
                    AddDiffRow(reg0, reg1, false);
                }
            }
            // The registers left here exist only in B, so the A side is null.
            foreach (PdeDevRegister reg1 in list1)
            {
                AddDiffRow(null, reg1, false);
            }
        }
    }
}
