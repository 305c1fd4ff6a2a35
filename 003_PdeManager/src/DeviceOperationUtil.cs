using System;

namespace PdeManager
{
	public class DeviceOperationUtil
	{
		static string[] deviceOperationStrings;

		public static string GetOperationString(DeviceOperations op)
		{
			return DeviceOperationStrings [(int) op];
		}

		static string[] DeviceOperationStrings 
		{
			get
			{
				if( deviceOperationStrings == null )
				{
					deviceOperationStrings = new string[24];
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_EEPROM_EDITOR] = "EEPROM Config.";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_EEPROM_RAW_EDITOR] = "EEPROM Editor";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_EEPROM_DIFF_OFFLINE] = "EEPROM Diff Offline";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_EEPROM_DIFF] = "EEPROM Diff";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_DOCUMENTATION] = "Documentation";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_PCI_CONFIG_HEADER] = "PCI Config. Header";           
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_BRITETOR_MMAP_REG] = "BRITETOR M-Map Registers";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_CONSOLE] = "Device Console";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_SEARCH] = "Remote Device Search";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_EEPROM_PROGRAMMER] = "EEPROM Programmer";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_SET_CHIP_TYPE] = "Set Chip Type";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_SYSTEM_TREE_VIEW] = "System Tree View";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_GLOBAL_ERRORS] = "Global Errors";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_OPEN_BIN] = "Open BIN";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_CONFIGURE_PROBEMODE] = "Configure Probe Mode";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_SERDES_EYE_PATTERN] = "View SerDes Eye Pattern";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_EEPROM_HEX_DUMP] = "EEPROM Hex-Dump";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_PROBE_TRACE_OUTPUT] = "Probe Trace Output";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_AHB_MMAP_WRITE] = "AHB M-Map Write";
							deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_EQ_STATUS] = "Eq Status";
					deviceOperationStrings[(int) DeviceOperations.PDE_DEVICE_OP_INVALID] = "Invalid Operation";
				}
				return deviceOperationStrings;
			}
		}
	}
}
