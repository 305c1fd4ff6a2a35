/*
 * Interactive console client that inspects PCI devices through a remote library object. Main sets
 * connection defaults and lets command-line options override them. It then gets the remote object
 * in one of two ways: from a remoting XML configuration file, or by registering an HTTP client
 * channel and requesting a well-known object at a URL it builds. The object is handed to
 * PdeClientCommandEngine, whose constructor prints a banner and asks the remote side for its
 * device count. Run starts its read-parse-execute loop only if that call succeeds and reports at
 * least one device. Commands read 32-bit values from the configuration space or memory of the
 * selected device and print them as a hex dump, whose layout lives in shared fields that several
 * commands change and then restore.
 */
using System;
using System.Collections;

using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net;

using TorraZo;

namespace PdeRemoteClient
{
	/// <summary>
	/// Keeps per-session state between commands: the selected device, the device count learned at
	/// startup, the hex dump layout, and the memory offset where the next memory display continues.
	/// </summary>
	public class PdeClientCommandEngine
	{
		/// <summary>
		/// Member names double as the command words. ParseCommand upper-cases the first token and
		/// matches it against these names, and CmdPrintHelp walks every value below INVALID. A new
		/// command must therefore come before INVALID and get a case in the help, parse and exec
		/// switches.
		/// </summary>
		private enum COMMAND
		{
			DEV =0,	/// Format : DEV
			SET,	/// Format : SET dev_num
			PCI,	/// Format : PCI
			DL,		/// Format : DL
			DW,		/// Format : DW
			DB,		/// Format : DB
			EXIT,	/// Format : EXIT
			HELP,	/// Format : HELP
			INVALID	/// Format : INVALID
		};

		private TorraZo.PdeRemLib RemoteLib;
		private UInt32 SelectedDevice;
		private UInt32 NumberOfDevicesFound;
		private bool ConnectedToLib;
		/// <summary>
		/// Bytes per displayed value (1, 2 or 4); 4 is the resting value that db, dw and pci put
		/// back after they change it.
		/// </summary>
		private UInt32 HexByteWidth;
		/// <summary>
		/// Bytes shown per dump row, which is also the width of the character column.
		/// </summary>
		private UInt32 HexNumBtyesPerRow;
		/// <summary>
		/// Address printed for the first byte of the buffer given to HexDisplay.
		/// </summary>
		private UInt32 HexStartOffset;
		/// <summary>
		/// Where the next db, dw or dl read starts; each memory display advances it by the bytes
		/// shown, so repeating a command without arguments pages forward.
		/// </summary>
		private UInt32 CurrentMemoryOffset;
		/// <summary>
		/// Bytes of configuration space read by pci, fetched as 16 dwords.
		/// </summary>
		static private UInt32 PCI_SPACE = 64;
		/// <summary>
		/// Default count of values for memory commands, and the byte multiple that requested sizes
		/// are rounded up to.
		/// </summary>
		static private UInt32 DEFAULT_MEM_SIZE = 16;
		/// <summary>
		/// Text of the previous input line, replayed when the user enters an empty line.
		/// </summary>
		private String LastCommand;

		public PdeClientCommandEngine(TorraZo.PdeRemLib Lib)
		{
			RemoteLib = Lib;
			SelectedDevice = 0;
			NumberOfDevicesFound = 0;
			HexByteWidth = 4;
			HexNumBtyesPerRow = 16;
			CurrentMemoryOffset = 0;
			HexStartOffset = 0;
			LastCommand = null;

			// The connection attempt happens here, so Run does nothing if the remote call failed
			// or reported no devices.
			ConnectedToLib = StartClientSession();
		}

		public void Run()
		{
			if( ConnectedToLib )
			{
				COMMAND Cmd = COMMAND.INVALID;
				String[] UserInput;
				int NumArgumets = -1;

				do {

					Console.Write("< ");
					String Str = Console.ReadLine();

					// Handle "up/down arrow key" 
					if( Str == "" && LastCommand != null )
					{
						// An empty line reuses the previous command text, so pressing Enter after
						// dl shows the next block of memory.
						Str = LastCommand;
					}
					else
					{
						// Any other line becomes the command to repeat, including an empty line
						// typed before any command; that empty line splits into a single empty
						// token, which parses as invalid.
						LastCommand = Str;
					}


					// Splitting on single spaces means two spaces between words create an empty
					// token, which raises the argument count and makes the command invalid; "dl  0
					// 4" gives four tokens, not three.
					UserInput = Str.Split(' ');
					Cmd = ParseCommand( UserInput, ref NumArgumets );

					// EXIT ends the loop without running anything; every other valid command is
					// dispatched with the argument count ParseCommand settled.
					if( Cmd != COMMAND.INVALID && Cmd != COMMAND.EXIT)
					{
						ExecCommand( Cmd, UserInput, NumArgumets );
					}
					else if( Cmd == COMMAND.INVALID )
					{
						Console.WriteLine("Invalid command. Try \"help\" ");
					}

				} while ( Cmd != COMMAND.EXIT );
			}
		}

		/// <summary>
		/// Prints the command table by walking every COMMAND value before INVALID; a value without
		/// a case here throws.
		/// </summary>
		private void CmdPrintHelp( )
		{
			Console.WriteLine("+--------------------------------------------------------------------+");
			Console.WriteLine("+                    Remote Deivce Client Help                       +");
			Console.WriteLine("+--------------------------------------------------------------------+");
			Console.WriteLine("+       |                    |                                       +");
			Console.WriteLine("+ Cmd   | Arguments          | Description                           +");
			Console.WriteLine("+       |                    |                                       +");
			Console.WriteLine("+-------+--------------------+---------------------------------------+");

		   
			for(int i=0; i != (int)COMMAND.INVALID; ++i)
			{
				COMMAND Cmd = (COMMAND)i;
		   
				switch ( Cmd )
				{
				case COMMAND.DEV:
					Console.WriteLine("+ dev   |                    | List devices found                    +");
					Console.WriteLine("+-------+--------------------+---------------------------------------+");
					break;
				case COMMAND.SET:
					Console.WriteLine("+ set   | dev_num            | Select device                         +");
					Console.WriteLine("+-------+--------------------+---------------------------------------+");
					break;
				case COMMAND.PCI:
					Console.WriteLine("+ pci   |                    | List PCI Config. Registers            +");
					Console.WriteLine("+ pci   | <width> <num>      | List PCI Config. Registers            +");
					Console.WriteLine("+-------+--------------------+---------------------------------------+");
					break;
				case COMMAND.DB:
					Console.WriteLine("+ db    |                    | Display Memory a byte at a time       +");
					Console.WriteLine("+ db    | <offset> <len>     | dw with specifed address & len        +");
					Console.WriteLine("+-------+--------------------+---------------------------------------+");
					break;
				case COMMAND.DW:
					Console.WriteLine("+ dw    |                    | Display Memory a 2-bytes at a time    +");
					Console.WriteLine("+ dw    | <offset> <len>     | dw with specifed address & len        +");
					Console.WriteLine("+-------+--------------------+---------------------------------------+");
					break;
				case COMMAND.DL:
					Console.WriteLine("+ dl    |                    | Display Memory a 4-bytes at a time    +");
					Console.WriteLine("+ dl    | <offset> <len>     | dl with specifed address & len        +");
					Console.WriteLine("+-------+--------------------+---------------------------------------+");
					break;

				case COMMAND.EXIT:
					Console.WriteLine("+ exit  |                    | Exit application                      +");
					Console.WriteLine("+-------+--------------------+---------------------------------------+");
					break;
				case COMMAND.HELP:
					Console.WriteLine("+ help  |                    | Show help                             +");
					Console.WriteLine("+-------+--------------------+---------------------------------------+");
					break;
				default:
					throw new Exception("Error: Command not defined.");

				}
			}
		}
		
		/// <summary>
		/// Maps the tokenised line to a command and sets NumArgumets to the count that command
		/// accepts. The command is valid only when the token count minus one equals that count. For
		/// example, "dl 100 4" gives DL with 2, while "dl 100" expects 2 but has 1 and comes back
		/// INVALID.
		/// </summary>
		private COMMAND ParseCommand( String[] UserInput, ref int NumArgumets )
		{
			COMMAND Cmd = COMMAND.INVALID;

			if( UserInput == null)
			{
				return COMMAND.INVALID;
			}

			String Cmdstr = UserInput[0].ToUpper();

			// Enum.IsDefined with a string is case-sensitive and matches names only, hence the
			// ToUpper, so "dl", "Dl" and "DL" all match.
			if( Enum.IsDefined(typeof(COMMAND), Cmdstr) )
			{
				Type t = typeof(COMMAND);
				Cmd = (COMMAND)Enum.Parse( t, Cmdstr );
			}
			else
			{
				return COMMAND.INVALID;
			}

			switch( Cmd )
			{
				case COMMAND.DEV:
				case COMMAND.EXIT:
				case COMMAND.HELP:
					NumArgumets = 0;
					break;
				case COMMAND.PCI:
					// pci takes either nothing or exactly a width and a count; a single extra word
					// makes it invalid.
					NumArgumets = (UserInput.Length > 1) ? 2 : 0;
					break;
				case COMMAND.DB:
				case COMMAND.DW:
				case COMMAND.DL:
					NumArgumets = (UserInput.Length > 1) ? 2 : 0;
					break;
				case COMMAND.SET:
					NumArgumets = 1;
					break;
				default:
					throw new Exception("Error: Command not defined.");
			};

			if( NumArgumets != UserInput.Length-1 )
			{
				Cmd = COMMAND.INVALID;
			}

			return Cmd;
		}

		/// <summary>
		/// Runs a parsed command. db and dw set the value width before calling the shared display
		/// routine and put it back to 4 afterward; dl relies on 4 already being there.
		/// </summary>
		private void ExecCommand( COMMAND Cmd, String[] UserInput, int NumArgumets )
		{
			switch ( Cmd )
			{
				case COMMAND.DEV:
					CmdListAllDevices( );
					break;
				case COMMAND.SET:
					CmdSetDevice( UserInput[1] );
					break;
				case COMMAND.PCI:
					CmdShowConfigRegisters( UserInput, NumArgumets );
					break;
				case COMMAND.HELP:
					CmdPrintHelp( );
					break;
				case COMMAND.DB:
					HexByteWidth = 1;
					CmdDisplayMemory( UserInput, NumArgumets );
					HexByteWidth = 4;
					break;
				case COMMAND.DW:
					HexByteWidth = 2;
					CmdDisplayMemory( UserInput, NumArgumets );
					HexByteWidth = 4;
					break;
				case COMMAND.DL:
					CmdDisplayMemory( UserInput, NumArgumets );
					break;

				default:
					throw new Exception("Error: Command not defined.");
			}
		}

		/// <summary>
		/// Selects the device used by later commands. The number must parse as unsigned decimal and
		/// be below the count found at startup, so with 3 devices only 0, 1 and 2 are accepted.
		/// </summary>
		private void CmdSetDevice( String DevNumStr )
		{

			bool Error = false;
			UInt32 DevNum = 0;

			if( UInt32.TryParse( DevNumStr, out DevNum ) )
			{
				if( DevNum < NumberOfDevicesFound )
				{
					SelectedDevice = DevNum;
				}
				else
				{
					Error = true;
				}
			}
			else
			{
				Error = true;
			}

			if( Error )
			{
				Console.WriteLine("Error: \"set\" expects valid integer device number!");
			}

		}

		/// <summary>
		/// Queries each device index in turn and prints its bus location and identifiers in hex,
		/// marking the current selection with an asterisk.
		/// </summary>
		private void CmdListAllDevices()
		{
			Console.WriteLine("+---+-----+-----+------+--------+-------+-------+-----+----------+");
			Console.WriteLine("|   | Dev | Bus | Slot | Func   | VenId | DevId | Rev | Num      |");
			Console.WriteLine("+---+-----+-----+------+--------+-------+-------+-----+----------+");

			for(UInt32 iDev=0; iDev < NumberOfDevicesFound; ++iDev)
			{
				BRITETOR_DEVICE_KEY Key = new BRITETOR_DEVICE_KEY();
				// Key is filled by reference; when the call fails, only the separator line is
				// printed for that index.
				RETURN_CODE RetVal = RemoteLib.GetDeviceInfo( iDev, ref Key );

				String SelDev = (iDev == SelectedDevice) ? "*" : " ";
				if(RetVal == RETURN_CODE.BRITETOR_SUCCESS)
				{
					String Str = "| {0} |  {1} |  {2} |   {3} | {4} |  {5} |  {6} |  {7} | {8} |";

					Console.WriteLine(Str,
									  SelDev,
									  ((UInt32)iDev).ToString("X").PadLeft(2, '0'),
									  ((UInt32)Key.bus).ToString("X").PadLeft(2, '0'),
									  ((UInt32)Key.slot).ToString("X").PadLeft(2, '0'),
									  ((UInt32)Key.function).ToString("X").PadLeft(6, '0'),
									  ((UInt32)Key.VendorId).ToString("X").PadLeft(4, '0'),
									  ((UInt32)Key.DeviceId).ToString("X").PadLeft(4, '0'),
									  ((UInt32)Key.Revision).ToString("X").PadLeft(2, '0'),
									  ((UInt32)Key.DeviceNumber).ToString("X").PadLeft(8, '0')
						   );
				}
		
				Console.WriteLine("+---+-----+-----+------+--------+-------+-------+-----+----------+");
			}
		}

		/// <summary>
		/// Reads a block of device memory starting at CurrentMemoryOffset and dumps it. With
		/// arguments, the first is a hex start offset and the second a hex count of values, each
		/// HexByteWidth bytes; the byte total is rounded up to a multiple of 16. For dw 0 5: 2*5 =
		/// 10 bytes, rounded up to 16, so 8 values and 16 bytes are read. Without arguments 16
		/// values are shown: 16 bytes for db and 64 for dl.
		/// </summary>
		private void CmdDisplayMemory( String[] UserInput, int NumArgumets )
		{

			// total byte to display
			UInt32 NumArgument = DEFAULT_MEM_SIZE;
			UInt32 Offset = 0;;

			// Handle User input

			if( NumArgumets > 0 ) // Count command has at least 1 argument
			{
				// An offset that does not parse leaves CurrentMemoryOffset unchanged, so the
				// display continues from where the previous one ended.
				if( UInt32.TryParse( UserInput[1], System.Globalization.NumberStyles.HexNumber, null, out Offset ) )
				{
					CurrentMemoryOffset = Offset;
				}

				if( !UInt32.TryParse( UserInput[2], System.Globalization.NumberStyles.HexNumber, null, out NumArgument  ) ) 
				{
					// set default
					// Get tatol byte, automatically align to memory range size
					NumArgument = DEFAULT_MEM_SIZE;
				}
				else
				{
					UInt32 TmpOffset = HexByteWidth * NumArgument;	// how many bytes

					// Make it a memory boundry size

					if( TmpOffset % DEFAULT_MEM_SIZE != 0 )
					{
						// Rounds up to the next multiple of 16 (10 becomes (26/16)*16 = 16), then
						// converts back to a count of values.
						TmpOffset = ((TmpOffset + DEFAULT_MEM_SIZE) / DEFAULT_MEM_SIZE) * DEFAULT_MEM_SIZE;
						NumArgument = TmpOffset / HexByteWidth;
					}
				}

			}

			// Calc real number byte to display
			NumArgument *= HexByteWidth;

			// Run IO
			Byte[] buffer = new Byte[NumArgument];
			
			UInt32 Data = 0;
			// Memory is read one 32-bit value at a time; because the byte total is a multiple of
			// 16, each step of 4 stays inside the buffer.
			for(UInt32 Address=0; Address < NumArgument; Address+=4 )
			{
				RETURN_CODE RetVal = RemoteLib.MemRead( SelectedDevice, CurrentMemoryOffset+Address, ref Data  );

				if( RetVal != RETURN_CODE.BRITETOR_SUCCESS )
				{
					Console.WriteLine("PCI Configuration Read failed on device number {0}, Offset {1}", SelectedDevice, CurrentMemoryOffset+Address);
					return;
				}

				// Stores each dword least significant byte first, the order in which HexDisplay
				// reassembles values.
				buffer[Address] = (Byte)((Data >>  0) & 0xFF);
				buffer[Address+1] = (Byte)((Data >>  8) & 0xFF);
				buffer[Address+2] = (Byte)((Data >>  16) & 0xFF);
				buffer[Address+3] = (Byte)((Data >>  24) & 0xFF);

			}

			// The dump is labelled from where this read began, and the next default read starts
			// right after it.
			HexStartOffset = CurrentMemoryOffset;
			CurrentMemoryOffset += NumArgument;

			HexDisplay( buffer );

		}

		/// <summary>
		/// Reads the first 64 bytes of the selected device's configuration space as dwords, then
		/// dumps them labelled from offset 0. An optional decimal width of 1, 2 or 4 picks the
		/// value size, and any other number falls back to 4. The count argument is parsed but only
		/// resets the row length to 16. Both layout fields are restored afterward.
		/// </summary>
		private void CmdShowConfigRegisters( String[] UserInput, int NumArgumets )
		{
			// Run IO
			Byte[] buffer = new Byte[PCI_SPACE];
			
			UInt32 Data = 0;
			for(UInt32 Offset=0; Offset<PCI_SPACE; Offset+=4 )
			{
				RETURN_CODE RetVal = RemoteLib.ConfigRead( SelectedDevice, Offset, ref Data  );

				// A failed read reports the device and offset and shows no dump at all.
				if( RetVal != RETURN_CODE.BRITETOR_SUCCESS )
				{
					Console.WriteLine("PCI Configuration Read failed on device number {0}, Offset {1}", SelectedDevice, Offset);
					return;
				}

				buffer[Offset] = (Byte)((Data >>  0) & 0xFF);
				buffer[Offset+1] = (Byte)((Data >>  8) & 0xFF);
				buffer[Offset+2] = (Byte)((Data >>  16) & 0xFF);
				buffer[Offset+3] = (Byte)((Data >>  24) & 0xFF);

			}

			// Handle User input

			if( NumArgumets > 0 ) // Count command has at least 1 argument
			{
				UInt32 Width  = 0;
				UInt32 Num    = 0;

				if( UInt32.TryParse( UserInput[1], out Width ) )
				{
					HexByteWidth = (UInt32)( (Width == 1 || Width == 2 || Width == 4 )? Width : 4 );
				}

				if( UInt32.TryParse( UserInput[2], out Num ) )
				{
					// force 16 width
					HexNumBtyesPerRow = 16;
				}
			}

			// Display PCI Configuration Space
			HexStartOffset = 0;
			HexDisplay( buffer );

			// Return defoult
			HexByteWidth = 4;
			HexNumBtyesPerRow = 16;
		}

		/// <summary>
		/// Prints buffer as rows of HexNumBtyesPerRow bytes. Each row has a 4-digit hex address,
		/// then values of HexByteWidth bytes rebuilt little-endian, then the same bytes as
		/// characters. With width 4 and 16 bytes per row, each line holds four 8-digit values.
		/// Wider values read the following bytes directly, so the buffer length is expected to be a
		/// multiple of the value width.
		/// </summary>
		private void HexDisplay( Byte[] buffer )
		{

			String str = "";
			// Collects each row's raw bytes for the character column; the same array is reused for
			// every row.
			Byte[] Line = new Byte[HexNumBtyesPerRow];

			UInt32 i=0;


			while( i < buffer.Length )
			{
				// Addresses are offset by HexStartOffset, so a memory dump from 0x100 labels its
				// rows 0100, 0110 and so on; PadLeft does not shorten addresses longer than four
				// digits.
				str = (HexStartOffset+i).ToString("X").PadLeft(4, '0') + " : ";

				int j=0;
				while( j < HexNumBtyesPerRow && i < buffer.Length )
				{
					if( HexByteWidth == 1 )
					{
						str += buffer[i].ToString("X").PadLeft(2, '0');

						Line[j++] = buffer[i];
						i += 1;
					}
					else if ( HexByteWidth == 2 )
					{
						UInt16 Data =(UInt16)(buffer[i] | buffer[i+1] << 8);

						str += Data.ToString("X").PadLeft(4, '0');

						Line[j++] = buffer[i];
						Line[j++] = buffer[i+1];

						i += 2;
					}
					else
					{
						UInt32 Data = (UInt32)(buffer[i]        | 
											   buffer[i+1] << 8 | 
											   buffer[i+2] << 16| 
											   buffer[i+3] << 24 );

						str += Data.ToString("X").PadLeft(8, '0');

						Line[j++] = buffer[i];
						Line[j++] = buffer[i+1];
						Line[j++] = buffer[i+2];
						Line[j++] = buffer[i+3];

						i += 4;
					}

					str += " ";
				}

				str += "\t";

				// print ascii at end of this line
				for(int el=0; el < Line.Length; el++ )
				{
					Byte B = Line[el];
					// printable chr
					if( ( B >= 0x20  && B <= 0x7D ) )
					{
						str += (Char)B;
					}
					else
					{
						str += ".";
					}
				}

				Console.WriteLine( str );
			}
		}

		/// <summary>
		/// Prints the banner, then asks the remote library for its device count, filling
		/// NumberOfDevicesFound. Returns true only when the call succeeds and finds at least one
		/// device. Otherwise it explains why, showing a failed call's return code by name and in
		/// hex.
		/// </summary>
		private bool StartClientSession()
		{

			bool Connected = false;

			Console.WriteLine("\n\n");

			int Width = 80;

			String Str = String.Format( "+{0}+", "-".PadRight(Width,'-') );
			Console.WriteLine( Str );

			Str = String.Format ( "+{0}+", "    PexDeviceEditor Remote Deivce Client".PadRight(Width,' ') );
			Console.WriteLine( Str );

			Str = String.Format ( "+{0}+", "    CopyRight 2006, Contoso Devices Inc.".PadRight(Width,' ') );
			Console.WriteLine( Str );

			Str = String.Format ( "+{0}+", "    Version: 1.0".PadRight(Width,' ') );
			Console.WriteLine( Str );

			Str = String.Format( "+{0}+", "-".PadRight(Width,'-') );
			Console.WriteLine( Str );


			RETURN_CODE RetVal = RemoteLib.GetNumberOfDevices( ref NumberOfDevicesFound );


			if(  RetVal == RETURN_CODE.BRITETOR_SUCCESS )
			{
				if( NumberOfDevicesFound > 0 )
				{

					Str = String.Format ( "    {0} :  {1} ", "Connected At Ip", RemoteLib.HostIpAddress );
					Console.WriteLine( "+{0}+",Str.PadRight(Width,' ') );

					Str = String.Format ( "    {0} :  {1} ", "Num Devices", NumberOfDevicesFound );
					Console.WriteLine( "+{0}+", Str.PadRight(Width,' ') );

					Str = String.Format( "+{0}+", "-".PadRight(Width,'-') );
					Console.WriteLine( Str );

					Connected = true;
				}
				else
				{
					Console.WriteLine("> No Devices Found!");
				}

			}
			else
			{
				Console.WriteLine("> Unable to connect remote lib!");
				Console.WriteLine("> Return Code : {0}, {1}", RetVal.ToString(), ((int)RetVal).ToString("X")  );
			}

			return Connected;
		}

	}

	/// <summary>
	/// Program entry point and connection setup; all settings live in static fields that Main fills
	/// with defaults before ParseCmdArgs overwrites them.
	/// </summary>
	public class PdeRemClient
	{
		/// <summary>
		/// Option names are matched against these member names after upper-casing. The values below
		/// INVALID index ArgCountList and CmdHelpMenuList, so the order here fixes array positions.
		/// </summary>
		public enum CMDLINE_OPTION
		{
			IP = 0,		// --ip=127.0.0.1
			PORT,		// --Port=10020
			TYPE,		// --type=PdeRemCmnApi
			NAME,		// --name=PdeCmnApiObject
			HELP,		// --help
			CONFIG,		// --config=remote_client.config
			INVALID,
		};

		public struct HelpContext
		{
			public String argument;
			public String description;
		}

		private static HelpContext[] cmdHelpMenuList = null;
		/// <summary>
		/// Longest argument and description texts, computed when CmdHelpMenuList is first built;
		/// they stay 0 until then.
		/// </summary>
		private static int maxArgWidth = 0;
		private static int maxDescWidth = 0;		

		private static String remObjectType = null;
		private static String remObjectName = null;
		/// <summary>
		/// Used only when --config is given; setting it also turns on useConfigFile.
		/// </summary>
		private static String configFile = "Xml/pde_rem_client.config";
		private static bool useConfigFile = false;
		/// <summary>
		/// Zero means unset; GetRemoteLib refuses to connect while the port is 0.
		/// </summary>
		private static ushort port = 0;
		private static IPAddress ipAddress = null;
		private static int[] argCountList;

        public PdeRemClient()		{}

		/// <summary>
		/// Lazily built table of how many '='-separated values each option takes: one for options
		/// with a value, none for help.
		/// </summary>
		public static int[] ArgCountList
		{
			get 
			{
				if(argCountList == null)
				{
					argCountList = new int[(int)CMDLINE_OPTION.INVALID];

					argCountList[(int)CMDLINE_OPTION.IP]		= 1;  // --ip=127.0.0.1
					argCountList[(int)CMDLINE_OPTION.PORT]		= 1;  // --port=10020
					argCountList[(int)CMDLINE_OPTION.TYPE]		= 1;  // --type=PdeRemCmnApi
					argCountList[(int)CMDLINE_OPTION.NAME]		= 1;  // --name=PdeCmnApiObject
					argCountList[(int)CMDLINE_OPTION.CONFIG]	= 1;  // --config=pde_rem_client.config
					argCountList[(int)CMDLINE_OPTION.HELP]		= 0;
				}

				return argCountList;
			}
		}

		/// <summary>
		/// Lazily builds the help text for each option and, in the same pass, the column widths
		/// that PrintHelp pads to.
		/// </summary>
		public static HelpContext[] CmdHelpMenuList
		{
			get
			{
				if(cmdHelpMenuList == null)
				{
					cmdHelpMenuList = new HelpContext[(int)CMDLINE_OPTION.INVALID];

					cmdHelpMenuList[(int)CMDLINE_OPTION.IP].argument       = "<IP Addr>";
					cmdHelpMenuList[(int)CMDLINE_OPTION.IP].description    = "specifies remote machine, i.e. --ip=127.0.0.1";
					cmdHelpMenuList[(int)CMDLINE_OPTION.PORT].argument     = "<Http Port number>";
					cmdHelpMenuList[(int)CMDLINE_OPTION.PORT].description  = "specifies port number for remote object, i.e. --port=10020";
					cmdHelpMenuList[(int)CMDLINE_OPTION.TYPE].argument     = "<remote object>";
					cmdHelpMenuList[(int)CMDLINE_OPTION.TYPE].description  = "name of remote object, i.e. --rem_type=PdeRemPam";
					cmdHelpMenuList[(int)CMDLINE_OPTION.NAME].argument     = "<remote object>";
					cmdHelpMenuList[(int)CMDLINE_OPTION.NAME].description  = "name of remote object, i.e. --rem_type=PdePamObject";

					cmdHelpMenuList[(int)CMDLINE_OPTION.CONFIG].argument     = "<xml config file>";
					cmdHelpMenuList[(int)CMDLINE_OPTION.CONFIG].description  = "static xml configuration file, i.e. --config=Xml/pde_rem_client.xml";

					cmdHelpMenuList[(int)CMDLINE_OPTION.HELP].argument     = "<none>";
					cmdHelpMenuList[(int)CMDLINE_OPTION.HELP].description  = "print help menu, i.e. --help";

					// The field is already assigned at this point, so the property returns it
					// instead of rebuilding.
					foreach(HelpContext Hc in CmdHelpMenuList)
					{
						if(Hc.description.Length > maxDescWidth)
							maxDescWidth = Hc.description.Length;
						if(Hc.argument.Length > maxArgWidth)
							maxArgWidth = Hc.argument.Length;
					}
				}

				return cmdHelpMenuList;
			}
		}


		/// <summary>
		/// Prints usage and a three-column option table. CmdHelpMenuList must be read first,
		/// because building it fills maxArgWidth and maxDescWidth. Width adds the 16-character
		/// option column and 14 characters of spaces and inner bars from the row format, so each
		/// row exactly fills the frame.
		/// </summary>
		public static void PrintHelp()
		{
			int[] ArgCount = ArgCountList;
			HelpContext[] HelpCont = CmdHelpMenuList;
			int Width = maxArgWidth+maxDescWidth+16+14;

			String TopMenuBar = String.Format("+{0}+", "-".PadRight(Width,'-') );
			String BlankLine = String.Format("|{0}|", " ".PadRight(Width,' ') );

			Console.WriteLine( TopMenuBar );
			Console.WriteLine( BlankLine );

			Console.WriteLine("|{0}|" ," pde_device_cmd.exe".PadRight(Width,' ') );
			Console.WriteLine("|{0}|" ," copyright 2006, Contoso Devices Inc.".PadRight(Width,' ') );

			Console.WriteLine( BlankLine );
			Console.WriteLine( TopMenuBar );

			Console.WriteLine("|{0}|" ," usage:  pde_device_cmd  --opt1=val1 --opt2=val2 ... --optN=valN".PadRight(Width,' ') );

			Console.WriteLine( TopMenuBar );

			Console.WriteLine("|  {0}  |  {1}  |  {2}  |", "Option".PadRight(16,' '), "Argumemt".PadRight(maxArgWidth,' '), "Description".PadRight(maxDescWidth, ' ') );
			Console.WriteLine( TopMenuBar );

			for(int i=0; i < HelpCont.Length; ++i)
			{
				CMDLINE_OPTION Num = (CMDLINE_OPTION)i;

				switch(Num)
				{
					case CMDLINE_OPTION.IP:
					case CMDLINE_OPTION.PORT:
					case CMDLINE_OPTION.TYPE:
					case CMDLINE_OPTION.NAME:
					case CMDLINE_OPTION.HELP:
					case CMDLINE_OPTION.CONFIG:
						Console.WriteLine("|  {0}  |  {1}  |  {2}  |",
										  Num.ToString().ToLower().PadRight(16,' '),
										  HelpCont[i].argument.PadRight(maxArgWidth,' '),
										  HelpCont[i].description.PadRight(maxDescWidth, ' ')
							);
						break;
					default:
						String Str = String.Format("Unknown command line option: {0}, PrintHelp(...)",Num.ToString() );
						throw new Exception( Str );
				}
			}

			Console.WriteLine( "+{0}+", "-".PadRight(Width,'-') );
		}



		/// <summary>
		/// Applies options of the form --name=value to the static settings. Dashes are trimmed from
		/// both ends of each argument and the rest is split on '=', so a value cannot contain '='
		/// and loses any trailing dashes. Parsing stops at the first unknown option, wrong value
		/// count or bad value. --help also returns false so that Main prints help. No arguments
		/// keep the defaults and succeed.
		/// </summary>
		private static bool ParseCmdArgs(String[] args)
		{
			bool Parsed = true;

			if( args.Length < 1 )
			{
				Parsed = true;
			}
			else
			{
				// Get the arguments

				for(int i=0; i < args.Length && Parsed != false; ++i)
				{

					// remove leading and trailing dashes
					String Str = args[i];
					String RemCmdStr = Str.Trim('-');

					// split on '='
					char[] chList = { '='  };
					String[] arr = RemCmdStr.Split( chList );

					CMDLINE_OPTION CmdOption = CMDLINE_OPTION.INVALID;

					// Check for valid command line in enum
					String CmdName = arr[0].ToUpper();
					if( Enum.IsDefined(typeof(CMDLINE_OPTION), CmdName) )
					{
						Type  t = typeof(CMDLINE_OPTION);
						CmdOption = (CMDLINE_OPTION)Enum.Parse( t, CmdName );

						// Compare number of args in enum
						Parsed = ArgCountList[(int)CmdOption] == arr.Length-1 ;

						// With Parsed false, the loop condition ends the scan after this continue.
						if( !Parsed )
							continue;


						switch( CmdOption )
						{
							case CMDLINE_OPTION.TYPE:
								remObjectType = arr[1];
								break;

							case CMDLINE_OPTION.NAME:
								remObjectName = arr[1];
								break;

							case CMDLINE_OPTION.PORT:

								if( ushort.TryParse( arr[1], out port ) )
								{
								}
								else
								{
									Console.WriteLine("Format error on port: {0}.", arr[1]);
									Parsed = false;
								}
								break;

							case CMDLINE_OPTION.CONFIG:
								configFile = arr[1];
								useConfigFile = true;
								break;

							case CMDLINE_OPTION.HELP:
								Parsed = false;
								break;

							case CMDLINE_OPTION.IP:
								if( IPAddress.TryParse( arr[1], out ipAddress ) )
								{
								}
								else
								{
									Console.WriteLine("Format error on IP Address: {0}.", arr[1]);
									Parsed = false;
								}
								break;
							default:
								String Str1 = String.Format("Unknown command line option: {0}, ParseCmdArgs(...)",CmdOption.ToString() );
								throw new Exception( Str1 );

						}
					}
					else
					{
						Parsed = false;
					}
				}
			}

			return Parsed;
		}

		/// <summary>
		/// Sets defaults, applies options, obtains the remote object and hands it to the command
		/// engine. Help is printed when the options are rejected or no object could be obtained.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{

			TorraZo.PdeRemLib RemoteLib = null;

			// Set Default
			ipAddress = IPAddress.Parse("127.0.0.1");
			remObjectName = "PdeCmnApiObject";
			port = 10020;
			remObjectType = "PdeRemCmnApi";

			if( !ParseCmdArgs( args ) )
			{
				PrintHelp();
				return;
			}

			RemoteLib = useConfigFile ? GetRemoteLibConfig() : GetRemoteLib();

			Console.WriteLine("Scan for PCI Devices");

			UInt32 NumberOfDevicesFound = 0;
			RETURN_CODE RetVal = RETURN_CODE.BRITETOR_SUCCESS;
			// This early device count only reports failure; the engine constructor queries again
			// and decides whether to start.
			if( RemoteLib != null )
			{
				RetVal = RemoteLib.GetNumberOfDevices( ref NumberOfDevicesFound );
			}

			if(  RetVal != RETURN_CODE.BRITETOR_SUCCESS )
			{
				Console.WriteLine("No devices returned.");
			}


			if( RemoteLib != null )
			{
				PdeClientCommandEngine CmdEngine = new PdeClientCommandEngine( RemoteLib );
				CmdEngine.Run();
			}
			else
			{
				PrintHelp();
			}
		}

		/// <summary>
		/// Obtains the remote object from a remoting XML configuration file. Only the PdeRemCmnApi
		/// type is handled; any other or missing type prints usage and returns null.
		/// </summary>
		private static TorraZo.PdeRemLib GetRemoteLibConfig( )
		{
			TorraZo.PdeRemLib rpam = null;

			// Must configure channels before we start remoting
			RemotingConfiguration.Configure( configFile, false );

			if( remObjectType != null && remObjectType != "" )
			{
				switch ( remObjectType )
				{
					case "PdeRemCmnApi":
						// If the configuration file registers this type as a well-known client
						// type, new yields a proxy to the remote object rather than a local
						// instance.
						rpam = new PdeRemCmnApi();
						break;
					default:
						Console.Out.WriteLine("For xml remote configuration specify following pramaters:");
						Console.Out.WriteLine("{0}{1}",
							"Type:          --type=PdeRemCmnApi\n",
							"Config:        --name=Xml/pde_rem_client.config  (optional)");
						break;
				}
			}
			else
			{
				Console.Out.WriteLine("For xml remote configuration specify following pramaters:");
				Console.Out.WriteLine("{0}{1}",
					"Type:          --type=PdeRemCmnApi\n",
					"Config:        --name=Xml/pde_rem_client.config  (optional)");
			}

			return rpam;
		}

		private static TorraZo.PdeRemLib GetRemoteLib( )
		{
			// we want to create an instance of an object on our host..
			// to do that we need to know:
			//      1. The port the host is listening on
			//      2. The name of the object (called the URI)
			//      3. The IP address (or server name) of the host
			//      4. That the object is a "WellKnown" type

			TorraZo.PdeRemLib rpam = null;

			if(ipAddress != null && port != 0 && remObjectName != null && remObjectType != null )
			{

				// must match the address defined in the host
				string objectUrl = string.Format("http://{0}:{1}/{2}", 
					ipAddress.ToString(), port.ToString(), remObjectName + ".rem" );

				// Need to bind to specific channel name on server side
				string myChannelName = "RemoteLib" + ipAddress.ToString();

				// Registering two channels with the same name fails, so an existing channel for
				// this address is reused.
				if( ChannelServices.GetChannel( myChannelName ) == null )
				{
					IDictionary props = new System.Collections.Hashtable();
					props["name"] = myChannelName;
					props["timeout"] = 8000;

					Console.Out.WriteLine( "Processing: {0}", "Openning channel: " + myChannelName );
					HttpClientChannel chan = new HttpClientChannel( props, PdeRemClientSinkProvider.CreateFormatterSinkProvider() );
					ChannelServices.RegisterChannel( chan, false );

					Console.Out.WriteLine( "Processing: {0}", "Linking to: " + objectUrl );
					string url;
					chan.CreateMessageSink( objectUrl, null, out url );
				}

				// Create an instance of the remote object using
				// GetObject (vs. new) which uses a WellKnown
				// server activation type.

				Console.Out.WriteLine( "Processing: {0}", "Loading remote object at " + objectUrl );


				if( remObjectType != null && remObjectType == "PdeRemCmnApi" )
				{
					// GetObject only creates a proxy; no request reaches the server until one of
					// its members is used.
					rpam = (TorraZo.PdeRemCmnApi) System.Activator.GetObject(typeof(TorraZo.PdeRemCmnApi), objectUrl);
				}
				else
				{
					Console.Out.WriteLine("Unknown type, only PdeRemCmnApi are supported.");
				}

				// Setting ChannelName is the first remote call, so an unreachable server or any
				// other exception surfaces here and the method returns null.
				try
				{
					// Assign callback client channel name
					rpam.ChannelName = myChannelName;
				}
				catch( Exception e )
				{
					Console.Out.WriteLine("Remote communication exception: {0}", objectUrl + e.Message );
					rpam = null;
				}

			}
			else
			{
				Console.Out.WriteLine( "For Dynamic remote configuration specify following pramaters:" );
				Console.Out.WriteLine( "{0}{1}{2}{3}",
					"IP Address:    --ip=172.17.7.230\n",
					"Port:          --port=8989\n",
					"Type:          --type=PdeRemPam\n",
					"Name:          --name=PdePamObject");
			}

			return rpam;
		}
	}
}
