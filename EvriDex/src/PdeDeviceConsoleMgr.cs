/*
 * Runs a text console over the device manager's remote devices. RunCommand clears the output
 * buffer and splits the line into words. ParseCommand maps the first word to a COMMAND and checks
 * its argument count, then a Cmd method appends lines through WriteLine. Between commands the
 * object keeps the selected device index and the offset where the last dl, dw or db stopped, so
 * the next display carries on from there. The device list is fetched again on each use, so the
 * index refers to whatever the manager reports at that moment.
 */
using System;
using System.Text;

using PdeDeviceLib;
using PdeManager;
using TorraZo;

namespace EvriDex
{
    /// <summary>
    /// Runs the commands typed into the device console on the devices found by the device
    /// manager, with the command set and output of the remote client's shell
    /// (PdeRemoteClient.PdeClientCommandEngine): dev, set, pci, dl, dw, db, help.
    /// The output of the start, then of each command, is read from OutputData.
    /// </summary>
    public class PdeDeviceConsoleMgr
    {
        /// <summary>
        /// The names are matched against the first typed word after it is upper-cased, so renaming
        /// a member renames the console command.
        /// </summary>
        private enum COMMAND
        {
            DEV = 0,    /// Format : DEV
            SET,        /// Format : SET dev_num
            PCI,        /// Format : PCI [width num]
            DL,         /// Format : DL [offset len]
            DW,         /// Format : DW [offset len]
            DB,         /// Format : DB [offset len]
            HELP,       /// Format : HELP
            INVALID
        };

        /// <summary>
        /// Bytes of configuration space shown by pci: the 64-byte standard header, read as 16
        /// dwords.
        /// </summary>
        private static uint PCI_SPACE = 64;
        /// <summary>
        /// Serves twice: as the default unit count of dl, dw and db, and as the byte multiple that
        /// a given length is rounded up to.
        /// </summary>
        private static uint DEFAULT_MEM_SIZE = 16;
        private static string TableLine = "+---+-----+-----+------+--------+-------+-------+-----+----------+";
        private static string HelpLine = "+-------+--------------------+---------------------------------------+";

        private bool echo;
        private bool prompt;
        /// <summary>
        /// Index into DeviceKeys; it stays 0 unless the constructor or set chooses another.
        /// </summary>
        private int selectedDevice;
        /// <summary>
        /// Where the next dl, dw or db without arguments starts; each display advances it by the
        /// bytes shown.
        /// </summary>
        private uint currentMemoryOffset;
        private StringBuilder output = new StringBuilder();

        /// <summary>
        /// A console on the devices found, on the given device (a PdeDeviceProxy, whose access mode
        /// is mode) or else the first one. With echo each command is written before its output;
        /// with prompt the console greets the user and points an invalid command to help.
        /// </summary>
        public PdeDeviceConsoleMgr(PdeDeviceAccessMode mode, bool echo, bool prompt, object device)
        {
            this.echo = echo;
            this.prompt = prompt;
            PdeDeviceKey[] deviceKeys = DeviceKeys;
            PdeDeviceProxy proxy = device as PdeDeviceProxy;
            // A device matches by FullUserName. If several keys match, the last one wins; with no
            // proxy or no match the first device stays selected.
            for (int i = 0; proxy != null && i < deviceKeys.Length; i++)
            {
                if (deviceKeys[i].FullUserName == proxy.Key.FullUserName)
                {
                    selectedDevice = i;
                }
            }
            if (prompt)
            {
                // The bar is 82 characters: a '+' at each end around 80 dashes, the width every
                // header line below is padded to.
                string bar = String.Format("+{0}+", "-".PadRight(80, '-'));
                WriteLine(bar);
                WriteLine(String.Format("+{0}+", "    PexDeviceEditor Device Console".PadRight(80, ' ')));
                WriteLine(bar);
                if (deviceKeys.Length > 0)
                {
                    WriteLine(String.Format("+{0}+", String.Format("    {0} :  {1} ", "Num Devices", deviceKeys.Length).PadRight(80, ' ')));
                    WriteLine(String.Format("+{0}+", "    Type \"help\" for the commands".PadRight(80, ' ')));
                    WriteLine(bar);
                }
                else
                {
                    WriteLine("> No Devices Found!");
                }
            }
        }

        /// <summary>
        /// What the last command (before any, the start) wrote.
        /// </summary>
        public string OutputData
        {
            get { return output.ToString(); }
        }

        /// <summary>
        /// Runs one command line.
        /// </summary>
        public void RunCommand(string command)
        {
            // Only this command's text remains readable through OutputData afterwards.
            output.Length = 0;
            if (echo)
            {
                WriteLine("< " + command);
            }
            string[] userInput = command.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // A blank line produces nothing but its echo.
            if (userInput.Length == 0)
            {
                return;
            }
            COMMAND cmd = ParseCommand(userInput);
            switch (cmd)
            {
                case COMMAND.DEV:
                    CmdListAllDevices();
                    break;
                case COMMAND.SET:
                    // ParseCommand has already required exactly one argument for set, so
                    // userInput[1] exists.
                    CmdSetDevice(userInput[1]);
                    break;
                case COMMAND.PCI:
                    CmdShowConfigRegisters(userInput);
                    break;
                case COMMAND.DL:
                    CmdDisplayMemory(userInput, 4);
                    break;
                case COMMAND.DW:
                    CmdDisplayMemory(userInput, 2);
                    break;
                case COMMAND.DB:
                    CmdDisplayMemory(userInput, 1);
                    break;
                case COMMAND.HELP:
                    CmdPrintHelp();
                    break;
                default:
                    WriteLine(prompt ? "Invalid command. Try \"help\" " : "Invalid command.");
                    break;
            }
        }

        private void WriteLine(string line)
        {
            output.Append(line + Environment.NewLine);
        }

        /// <summary>
        /// The command of the line, INVALID if unknown or with a wrong number of arguments.
        /// </summary>
        private static COMMAND ParseCommand(string[] userInput)
        {
            string cmdStr = userInput[0].ToUpper();
            // IsDefined on a string checks member names only, so a number such as "0" is rejected.
            // INVALID is excluded so it cannot be typed as a command.
            if (!Enum.IsDefined(typeof(COMMAND), cmdStr) || cmdStr == "INVALID")
            {
                return COMMAND.INVALID;
            }
            COMMAND cmd = (COMMAND)Enum.Parse(typeof(COMMAND), cmdStr);
            int numArguments = userInput.Length - 1;
            switch (cmd)
            {
                case COMMAND.SET:
                    // For example, "set" alone or "set 1 2" becomes INVALID and gets the
                    // invalid-command message.
                    return (numArguments == 1) ? cmd : COMMAND.INVALID;
                case COMMAND.PCI:
                case COMMAND.DL:
                case COMMAND.DW:
                case COMMAND.DB:
                    // The optional arguments come as a pair, so a single extra word is invalid;
                    // this lets CmdDisplayMemory read userInput[2] whenever userInput[1] exists.
                    return (numArguments == 0 || numArguments == 2) ? cmd : COMMAND.INVALID;
                default:
                    return (numArguments == 0) ? cmd : COMMAND.INVALID;
            }
        }

        /// <summary>
        /// The devices found, numbered as dev lists them.
        /// </summary>
        private static PdeDeviceKey[] DeviceKeys
        {
            get { return PdeMgrFactory.GetFactory().DeviceManager.RemoteDeviceKeys; }
        }

        /// <summary>
        /// The proxy of the selected device, null if there is none.
        /// </summary>
        private PdeDeviceProxy SelectedProxy
        {
            get
            {
                PdeDeviceKey[] deviceKeys = DeviceKeys;
                // The list is fetched anew, so if devices have gone the stored index can point
                // past its end; null is returned then.
                if (selectedDevice >= deviceKeys.Length)
                {
                    return null;
                }
                return PdeMgrFactory.GetFactory().DeviceManager.GetDevice(deviceKeys[selectedDevice], PdeDeviceAccessMode.REMOTE);
            }
        }

        private void CmdPrintHelp()
        {
            WriteLine("+--------------------------------------------------------------------+");
            WriteLine("+                       Device Console Help                          +");
            WriteLine("+--------------------------------------------------------------------+");
            WriteLine("+ Cmd   | Arguments          | Description                           +");
            WriteLine(HelpLine);
            WriteLine("+ dev   |                    | List devices found                    +");
            WriteLine(HelpLine);
            WriteLine("+ set   | dev_num            | Select device                         +");
            WriteLine(HelpLine);
            WriteLine("+ pci   |                    | List PCI Config. Registers            +");
            WriteLine("+ pci   | <width> <num>      | List PCI Config. Registers            +");
            WriteLine(HelpLine);
            WriteLine("+ db    |                    | Display Memory a byte at a time       +");
            WriteLine("+ db    | <offset> <len>     | db with specifed address & len        +");
            WriteLine(HelpLine);
            WriteLine("+ dw    |                    | Display Memory a 2-bytes at a time    +");
            WriteLine("+ dw    | <offset> <len>     | dw with specifed address & len        +");
            WriteLine(HelpLine);
            WriteLine("+ dl    |                    | Display Memory a 4-bytes at a time    +");
            WriteLine("+ dl    | <offset> <len>     | dl with specifed address & len        +");
            WriteLine(HelpLine);
            WriteLine("+ help  |                    | Show help                             +");
            WriteLine(HelpLine);
        }

        private void CmdSetDevice(string devNumStr)
        {
            uint devNum;
            // The number is parsed as decimal and must be below the current device count;
            // otherwise the selection is left unchanged.
            if (UInt32.TryParse(devNumStr, out devNum) && devNum < DeviceKeys.Length)
            {
                selectedDevice = (int)devNum;
            }
            else
            {
                WriteLine("Error: \"set\" expects valid integer device number!");
            }
        }

        private void CmdListAllDevices()
        {
            WriteLine(TableLine);
            WriteLine("|   | Dev | Bus | Slot | Func   | VenId | DevId | Rev | Num      |");
            WriteLine(TableLine);
            PdeDeviceKey[] deviceKeys = DeviceKeys;
            for (int iDev = 0; iDev < deviceKeys.Length; ++iDev)
            {
                BRITETOR_DEVICE_KEY key = deviceKeys[iDev].BritetorKey;
                // An asterisk marks the selected device. Each field is shown in hex, zero-padded
                // to a fixed width so the columns line up with TableLine.
                WriteLine(String.Format("| {0} |  {1} |  {2} |   {3} | {4} |  {5} |  {6} |  {7} | {8} |",
                    (iDev == selectedDevice) ? "*" : " ",
                    ((uint)iDev).ToString("X").PadLeft(2, '0'),
                    ((uint)key.bus).ToString("X").PadLeft(2, '0'),
                    ((uint)key.slot).ToString("X").PadLeft(2, '0'),
                    ((uint)key.function).ToString("X").PadLeft(6, '0'),
                    ((uint)key.VendorId).ToString("X").PadLeft(4, '0'),
                    ((uint)key.DeviceId).ToString("X").PadLeft(4, '0'),
                    ((uint)key.Revision).ToString("X").PadLeft(2, '0'),
                    ((uint)key.DeviceNumber).ToString("X").PadLeft(8, '0')));
                WriteLine(TableLine);
            }
        }

        /// <summary>
        /// pci: the first 64 bytes of the selected device's configuration space; pci width num
        /// shows them width (1, 2 or 4) bytes at a time.
        /// </summary>
        private void CmdShowConfigRegisters(string[] userInput)
        {
            uint width = 4;
            uint argWidth;
            // The width is parsed as decimal, and any value other than 1, 2 or 4 falls back to 4.
            if (userInput.Length > 1 && UInt32.TryParse(userInput[1], out argWidth))
            {
                width = (argWidth == 1 || argWidth == 2 || argWidth == 4) ? argWidth : 4;
            }
            byte[] buffer = new byte[PCI_SPACE];
            PdeDeviceProxy proxy = SelectedProxy;
            // Configuration space is always read a dword at a time, whatever the width. Width only
            // changes how HexDisplay groups the bytes.
            for (uint offset = 0; offset < PCI_SPACE; offset += 4)
            {
                uint data;
                try
                {
                    // With no device selected the proxy is null, so this read throws and ends the
                    // command with the failure line.
                    data = proxy.ReadCfgRegisterDirect(offset);
                }
                catch (Exception)
                {
                    WriteLine(String.Format("PCI Configuration Read failed on device number {0}, Offset {1}", selectedDevice, offset));
                    return;
                }
                BitConverter.GetBytes(data).CopyTo(buffer, (int)offset);
            }
            HexDisplay(buffer, 0, width);
        }

        /// <summary>
        /// dl, dw, db: 16 bytes of the selected device's memory-mapped registers from where the
        /// last display ended; with offset len (hex) len units from offset, rounded up to 16 bytes.
        /// </summary>
        private void CmdDisplayMemory(string[] userInput, uint width)
        {
            uint count = DEFAULT_MEM_SIZE;
            if (userInput.Length > 1)
            {
                uint offset;
                // The offset is parsed as hex; if it does not parse, the display continues from
                // the current offset.
                if (UInt32.TryParse(userInput[1], System.Globalization.NumberStyles.HexNumber, null, out offset))
                {
                    currentMemoryOffset = offset;
                }
                // A length that does not parse falls back to 16 units.
                if (!UInt32.TryParse(userInput[2], System.Globalization.NumberStyles.HexNumber, null, out count))
                {
                    count = DEFAULT_MEM_SIZE;
                }
                else if ((width * count) % DEFAULT_MEM_SIZE != 0)
                {
                    // This rounds up to the next multiple of 16 bytes, in units. For example, dw 5
                    // is 10 bytes, and (10+16)/16 = 1, so 16 bytes = 8 units. dl 5 is 20 bytes,
                    // and (20+16)/16 = 2, so 32 bytes = 8 units. A length of 0 passes the check
                    // unchanged, giving an empty buffer and no output.
                    count = ((width * count + DEFAULT_MEM_SIZE) / DEFAULT_MEM_SIZE) * DEFAULT_MEM_SIZE / width;
                }
            }
            // Without arguments this is 16 units, so dl shows 64 bytes, dw 32 and db 16. Each size
            // is a multiple of 4, so the dword reads below fill it exactly.
            byte[] buffer = new byte[count * width];
            PdeDeviceProxy proxy = SelectedProxy;
            for (uint address = 0; address < buffer.Length; address += 4)
            {
                uint data;
                try
                {
                    data = proxy.ReadMmapRegisterDirect(currentMemoryOffset + address);
                }
                catch (Exception)
                {
                    WriteLine(String.Format("Memory Read failed on device number {0}, Offset {1}", selectedDevice, currentMemoryOffset + address));
                    // A failed read returns before the offset moves, so the next display retries
                    // from the same start.
                    return;
                }
                BitConverter.GetBytes(data).CopyTo(buffer, (int)address);
            }
            uint startOffset = currentMemoryOffset;
            // Advancing by the bytes shown lets a repeated dl, dw or db page onward through
            // memory.
            currentMemoryOffset += (uint)buffer.Length;
            HexDisplay(buffer, startOffset, width);
        }

        /// <summary>
        /// 16 bytes a line: offset, the values width bytes at a time, then the bytes as text.
        /// </summary>
        private void HexDisplay(byte[] buffer, uint startOffset, uint width)
        {
            for (int i = 0; i < buffer.Length; i += 16)
            {
                // Each line is labelled with its absolute offset in at least four hex digits. For
                // example, startOffset 0x10 gives "0010 : " for the first line and "0020 : " for
                // the second.
                StringBuilder line = new StringBuilder((startOffset + i).ToString("X").PadLeft(4, '0') + " : ");
                StringBuilder text = new StringBuilder();
                for (int j = i; j < i + 16 && j < buffer.Length; j += (int)width)
                {
                    // The bytes are read back in the machine's byte order, the same order
                    // BitConverter.GetBytes used when filling the buffer.
                    uint data = (width == 1) ? buffer[j] : (width == 2) ? BitConverter.ToUInt16(buffer, j) : BitConverter.ToUInt32(buffer, j);
                    line.Append(data.ToString("X").PadLeft((int)width * 2, '0') + " ");
                }
                for (int j = i; j < i + 16 && j < buffer.Length; j++)
                {
                    // Bytes from 0x20 to 0x7D show as characters; any other byte shows as a dot.
                    text.Append((buffer[j] >= 0x20 && buffer[j] <= 0x7D) ? (char)buffer[j] : '.');
                }
                WriteLine(line + "\t" + text);
            }
        }
    }
}
