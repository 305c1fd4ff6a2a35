/*
 * Maps each DeviceOperations value to a display label by using the enum's integer value as an
 * index into a string array. The array is built on the first call to GetOperationString through
 * the private property, then reused for every later lookup.
 */
using System;

namespace PdeManager
{
	public class DeviceOperationUtil
	{
		/// <summary>
		/// Null until first read; afterwards it holds the label table shared by all callers.
		/// </summary>
		static string[] deviceOperationStrings;

		public static string GetOperationString(DeviceOperations op)
		{
			// An operation whose slot was never assigned yields null; a value outside 0 to 23
			// throws IndexOutOfRangeException.
			return DeviceOperationStrings [(int) op];
		}

		static string[] DeviceOperationStrings 
		{
			get
			{
				if( deviceOperationStrings == null )
				{
					// Fixed at 24 slots, so every enum member assigned below must cast to 0
					// through 23, or its assignment throws.
					deviceOperationStrings = new string[24];
					deviceOperationStrings[(int) DeviceOperations.EepromConfiguration] = "EEPROM Config.";
					deviceOperationStrings[(int) DeviceOperations.EepromEditor] = "EEPROM Editor";
					deviceOperationStrings[(int) DeviceOperations.EepromDiffOffline] = "EEPROM Diff Offline";
					deviceOperationStrings[(int) DeviceOperations.EepromDiff] = "EEPROM Diff";
					deviceOperationStrings[(int) DeviceOperations.Documentation] = "Documentation";
					deviceOperationStrings[(int) DeviceOperations.RegistersPciConfiguration] = "PCI Config. Header";           
					deviceOperationStrings[(int) DeviceOperations.RegistersMemoryMapped] = "BRITETOR M-Map Registers";
					deviceOperationStrings[(int) DeviceOperations.DeviceConsole] = "Device Console";
					deviceOperationStrings[(int) DeviceOperations.SearchRemoteDevices] = "Remote Device Search";
					deviceOperationStrings[(int) DeviceOperations.ProgramEeprom] = "EEPROM Programmer";
					deviceOperationStrings[(int) DeviceOperations.SetChipType] = "Set Chip Type";
					deviceOperationStrings[(int) DeviceOperations.TreeView] = "System Tree View";
					deviceOperationStrings[(int) DeviceOperations.GlobalErrorMon] = "Global Errors";
					deviceOperationStrings[(int) DeviceOperations.OpenBinFile] = "Open BIN";
					deviceOperationStrings[(int) DeviceOperations.ConfigureProbeMode] = "Configure Probe Mode";
					deviceOperationStrings[(int) DeviceOperations.SerdesEyeWidth] = "View SerDes Eye Pattern";
					deviceOperationStrings[(int) DeviceOperations.EepromHexDump] = "EEPROM Hex-Dump";
					deviceOperationStrings[(int) DeviceOperations.ProbeOutputTrace] = "Probe Trace Output";
					deviceOperationStrings[(int) DeviceOperations.AHBMemoryMappedInterface] = "AHB M-Map Write";
							deviceOperationStrings[(int) DeviceOperations.EqStatus] = "Eq Status";
					// None gets a label too, so looking it up returns text rather than null.
					deviceOperationStrings[(int) DeviceOperations.None] = "Invalid Operation";
				}
				return deviceOperationStrings;
			}
		}
	}
}
