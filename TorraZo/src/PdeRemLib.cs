/*
 * Defines the types shared by the remote API: the return-code and device enumerations, the
 * serializable structs that the native calls fill by reference, and the abstract base class
 * PdeRemLib. The structs are marshalled in field order, so their order and field types decide what
 * the native library reads and writes. PdeRemLib derives from MarshalByRefObject, so a derived
 * instance can be used across application domains by reference. Its constructor records the local
 * host name and first IPv4 address, which are exposed as read-only properties next to a settable
 * channel name.
 */
#region

using System;
using System.Net;
using System.Net.Sockets;

#endregion

namespace TorraZo
{
	#region Enumerations
	/// <summary>
	/// Codes arrive as raw integers from the native calls, and each member's value is its position;
	/// BRITETOR_UNSUPPORTED, for example, is 7. Inserting or reordering a member shifts every later
	/// value.
	/// </summary>
	public enum RETURN_CODE : int
	{
		BRITETOR_SUCCESS = 0,
		BRITETOR_DEVICE_NOT_FOUND,
		BRITETOR_BAD_PARAMETER,
		BRITETOR_UNABLE_TO_OPEN_DRIVER,
		BRITETOR_DRIVER_COMM_ERROR,
		BRITETOR_CRC_ERROR,
		BRITETOR_EEPROM_NOT_PRESENT,
		BRITETOR_UNSUPPORTED,
		BRITETOR_CONFIG_ACCESS_FAIL,
		BRITETOR_INVALID_DEVICE_INFO,
		BRITETOR_INVALID_POWER_STATE,
		BRITETOR_POWER_DOWN,
		BRITETOR_DRIVER_INTERNAL_FAIL,
		BRITETOR_INVALID_REGISTER,
		BRITETOR_INVALID_SIZE,
		BRITETOR_NULL_POINTER,
		BRITETOR_ADDRESS_MAPPING_FAIL,
		BRITETOR_ADDRESS_UNMAPPING_FAIL,
		BRITETOR_NO_SUCH_PORT,
		BRITETOR_EEPROM_ERROR,
		BRITETOR_INSUFFICIENT_RESOURCES,
		BRITETOR_INVALID_ADDRESS,
		BRITETOR_BAR_SETUP_FAIL,
		BRITETOR_BAR_NOT_ASSIGNED,
		BRITETOR_EEPROM_INVALID_DATA,
		BRITETOR_NO_ACTIVE_DRIVER
	};


	/// <summary>
	/// The value passed to pdecam_get_number_of_devices picks which kind of device is counted.
	/// </summary>
	public enum PCI_DEVICE_TYPE : int
	{
		BRITETOR_PEX_DEVICE = 0,
		BRITETOR_PCI_DEVICE,
		NON_BRITETOR_PCI_DEVICE,
		NON_BRITETOR_PEX_DEVICE,
		DEVICE_TYPE_INVALID
	};


	public enum PCI_HEADER_TYPE : int
	{
		HEADER_TYPE0 = 0,
		HEADER_TYPE1,
		HEADER_TYPE_INVALID
	};

	/// <summary>
	/// BRITETOR_ENDPOINT and BRITETOR_NON_TRANS share 0, so converting 0 to a name cannot tell them
	/// apart; 2 and 3 have no name.
	/// </summary>
	public enum PORT_TYPE : int
	{
		BRITETOR_PORT_UNKNOWN = -1,
		BRITETOR_ENDPOINT = 0,
		BRITETOR_NON_TRANS = 0,
		BRITETOR_LEGACY_ENDPOINT = 1,
		BRITETOR_ROOT_PORT = 4,
		BRITETOR_UPSTREAM = 5,
		BRITETOR_DOWNSTREAM = 6,
		BRITETOR_PCIE_TO_PCI_BRIDGE = 7,
		BRITETOR_PCI_TO_PCIE_BRIDGE = 8,
		BRITETOR_ROOT_ENDPOINT = 9,
		BRITETOR_ROOT_EVENT_COLL = 10,
		MANAGEMENT = 11,
		PORT_TYPE_P2P = 12
	};

	public enum PDE_PCI_DEVICE_TYPE : int
	{
		PCI_SWITCH_DEVICE = 0,
		PCI_BRIDGE_DEVICE,
		PCI_ENDPOINT_DEVICE,
		PCI_INVALID_DEVICE
	};

	public enum PDE_BRITETOR_NT_PORT_TYPE : int
	{
		NT_PORT_NONE = 0,
		NT_PORT_VIRTUAL,
		NT_PORT_LINK
	};

	/// <summary>
	/// pdecam_eeprom_present returns this enum directly. The default value 0 means not present, so
	/// EepromPresent seeds its local with PDE_EEPROM_STATUS_INVALID instead.
	/// </summary>
	public enum PDE_EEPROM_STATUS : int
	{
		PDE_EEPROM_STATUS_NOT_PRESENT = 0,
		PDE_EEPROM_STATUS_PRESENT_VALID,
		PDE_EEPROM_STATUS_PRESENT_INVALID_DATA,
		PDE_EEPROM_STATUS_PATCHED,
		PDE_EEPROM_STATUS_INVALID,
		PDE_EEPROM_STATUS_ACCESS_DENIED
	}

	#endregion /* enumerations */

	#region Structures
	/// <summary>
	/// Filled by pdecam_get_i2c_version as seven consecutive 16-bit fields.
	/// </summary>
	[Serializable]
	public struct PDE_I2C_VERSION
	{
		public UInt16 ApiLibrary;
		public UInt16 Software;
		public UInt16 Firmware;
		public UInt16 Hardware;
		public UInt16 SwReqByFw;
		public UInt16 FwReqBySw;
		public UInt16 ApiReqBySw;
	}

	[Serializable]
	public struct PDE_REVISION_INFO
	{
		public byte major;
		public byte minor;
		public byte rev;
	}

	/// <summary>
	/// Filled by pdecam_get_revision_info as two three-byte records, api first and then driver.
	/// </summary>
	[Serializable]
	public struct PDE_REVISION
	{
		public PDE_REVISION_INFO api;
		public PDE_REVISION_INFO driver;
	}

	/// <summary>
	/// Filled by pdecam_get_device_key and sent back through pdecam_set_device_type. It embeds
	/// PDE_BRITETOR_CHIP_TYPE inline, and its bool fields are marshalled with the default four-byte
	/// Win32 BOOL layout.
	/// </summary>
	[Serializable]
	public struct BRITETOR_DEVICE_KEY
	{
		public UInt32 bus;
		public UInt32 slot;
		public UInt32 function;
		public UInt32 VendorId;
		public UInt32 DeviceId;
		public UInt32 SubVendorId;
		public UInt32 SubDeviceId;
		public UInt32 Revision;
		public UInt32 DeviceNumber;		/* Assigned sequentially starting from 0 */
		public PCI_HEADER_TYPE headerType;
		public bool isSubordinate;		/* root, non-transparent port */
		public UInt32 address;			/* virtual address of management space */
		public bool isI2cDevice;			/* Does device have I2C bus */
		public PDE_BRITETOR_CHIP_TYPE chipType;
		public PDE_BRITETOR_NT_PORT_TYPE ntPortType;		/* Indicates if NT Virtual or NT Link port */
		public UInt32 deviceHandle;			/* Handle to the device */
		public UInt32 ntPortNum;			/* NT port number */
		public UInt32 britetorFamily;			/* Chip family */
		public UInt32 britetorPort;				/* User selectable BRITETOR port */
		public PORT_TYPE DeviceMode;		/* Operating mode type */
	}

	[Serializable]
	public struct PDE_BRITETOR_CHIP_TYPE
	{
		public UInt16 deviceId;
		public UInt16 vendorId;
		public byte revisionId;
		public PCI_DEVICE_TYPE type;
		public PDE_PCI_DEVICE_TYPE dev_type;
	}

	[Serializable]
	public struct BRITETOR_PORT_INFO
	{
		public byte PortType;
		public byte PortNumber;
		public byte LinkWidth;
		public byte MaxLinkWidth;
		public byte LinkSpeed;
		public byte MaxLinkSpeed;
		public UInt32 Bus;
		public UInt32 Function;
		public UInt32 Slot;
		public UInt32 MaxPayloadSize;
	}

	/// <summary>
	/// Physical and Size are 64-bit, while PciBarMap reports the mapped address in a 32-bit value.
	/// </summary>
	[Serializable]
	public struct BRITETOR_BAR_PROPERTIES
	{
		public UInt32 BarValue;
		public UInt64 Physical;
		public UInt64 Size;
		public bool bIoSpace;
		public bool bPrefetchable;
		public bool b64bit;
	}

	/// <summary>
	/// Built by ScanI2cSlaveDevice and passed to the driver by value; I2cPort holds only the low 16
	/// bits of the caller's port.
	/// </summary>
	[Serializable]
	public struct PDECAM_I2C_MODE_PROPS
	{
		public UInt16 I2cPort;
		public UInt16 SlaveAddr;
		public UInt32 ClockRate;
	}

	#endregion /*structures*/


	/// <summary>
	/// Abstract contract for device access. Because it derives from MarshalByRefObject, callers in
	/// another application domain hold a proxy to it rather than a copy.
	/// </summary>
	[Serializable]
	abstract public class PdeRemLib : MarshalByRefObject
	{
		/* Definitions for the Config functions */
		protected static UInt32 MaxSubordianteKeys = 80;
		/// <summary>
		/// MaxSubordianteKeys above and MAX_PORTS are the array capacities that
		/// GetSubordianteDeviceKeys and GetPorts allocate and hand to the driver. Both are static
		/// and not readonly, so a change affects every instance.
		/// </summary>
		protected static UInt32 MAX_PORTS = 36;

		private String hostName;
		private IPAddress ipAddress; /* IP address of the server machine */
		/// <summary>
		/// Not set by the constructor, so it stays null until ChannelName is assigned.
		/// </summary>
		private String channelName;

		public abstract RETURN_CODE ScanI2cSlaveDevice	( UInt16 slaveAddr, UInt32 i2cPort, UInt32 clockRate );
		public abstract RETURN_CODE GetNumberOfDevices	( ref UInt32 numDevices );
		public abstract RETURN_CODE GetDeviceInfo	( UInt32 deviceHandle, ref BRITETOR_DEVICE_KEY deviceKey );
		/* PCIe configuration space register access */
		public abstract RETURN_CODE ConfigRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg );
		public abstract RETURN_CODE ConfigWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 reg );
		public abstract RETURN_CODE PortConfigRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg );
		public abstract RETURN_CODE PortConfigWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 reg );
		/* Memory mapped space register access */
		public abstract RETURN_CODE MemRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg );
		public abstract RETURN_CODE MemBlockRead	( UInt32 deviceHandle, UInt32 offset, UInt32 size, ref UInt32[] buf, ref UInt32[] failedbuf);
		public abstract RETURN_CODE MemWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 reg );
		public abstract RETURN_CODE IoRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg );
		public abstract RETURN_CODE IoWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 reg );
		/* EEPROM access funcitons */
		public abstract PDE_EEPROM_STATUS EepromPresent	(UInt32 deviceHandle);
		public abstract bool ProbeEepromPresence ( UInt32 deviceHandle );
		public abstract RETURN_CODE EepromRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 value );
		public abstract RETURN_CODE EepromWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 value );
		public abstract RETURN_CODE EepromCrcUpdate	( UInt32 deviceHandle, ref UInt32 crc, bool bUpdateEeprom );
		/* API to Get/Update CRC from EEPROM */
		public abstract RETURN_CODE GetEepromCrc ( UInt32 deviceHandle, ref UInt32 crc);
		/* Perform Block Reads on the EEPROM */
		public abstract RETURN_CODE EepromBlockRead	( UInt32 deviceHandle, UInt32 offset, UInt32 size, ref UInt32[] buf );
		/* Additional Access functions */
		public abstract RETURN_CODE GetPortInfo	( UInt32 deviceHandle, bool refresh, ref BRITETOR_PORT_INFO portInfo );
		public abstract RETURN_CODE GetBarProperties	( UInt32 deviceHandle, UInt32 barIndex, ref BRITETOR_BAR_PROPERTIES barProperties  );
		public abstract RETURN_CODE PciBarMap	( UInt32 deviceHandle, UInt32 barIndex, ref UInt32 barVa );
		public abstract RETURN_CODE PciBarUnMap	( UInt32 deviceHandle, UInt32 barVa );
		public abstract RETURN_CODE FetchRID( UInt32 deviceHandle, bool bRead, ref UInt32 reqId);
		public abstract RETURN_CODE SetDeviceType ( UInt32 deviceHandle, ref BRITETOR_DEVICE_KEY deviceKey );
		public abstract RETURN_CODE GetI2cVersion ( UInt16 i2cPort, ref PDE_I2C_VERSION version );
		/* Get subordinate device keys */
		public abstract RETURN_CODE GetSubordianteDeviceKeys( UInt32 device_handle, ref BRITETOR_DEVICE_KEY[] skeys, ref UInt32 num );
		/* Get all the ports on the device */
		public abstract RETURN_CODE GetPorts( UInt32 deviceId, ref UInt32[] ports, ref UInt32 numPorts );
		/* Get number of stations on the device */
		public abstract RETURN_CODE GetNumStations( UInt32 deviceId, ref UInt32 numStations );

		/* Stores host name and IP address of the PDE server */
		public PdeRemLib()
		{
			// get PDE server parameters
			IPHostEntry thisHost = Dns.GetHostEntry( Dns.GetHostName() );
			// Stops the loop at the first match, so the earliest IPv4 entry in AddressList wins.
			Boolean found = false;

			// get the IP address of the host
			for( Int32 i = 0; (( i < thisHost.AddressList.Length ) && ( !found )); i++ )
			{
				// Only InterNetwork (IPv4) addresses are accepted; IPv6 entries are skipped.
				if( thisHost.AddressList[i].AddressFamily == AddressFamily.InterNetwork )
				{
					ipAddress = thisHost.AddressList[i];
					found = true;
				}
			}

			// if could not get the IP address fall back to the loopback address
			if( ipAddress == null )
			{
				// Used when the host resolves to no IPv4 address at all, so HostIpAddress is never
				// null after construction.
				ipAddress = IPAddress.Parse( "127.0.0.1" );
			}
			// save host name
			hostName = Dns.GetHostName();
		}

		/// <summary>
		/// Captured once in the constructor and not refreshed afterwards.
		/// </summary>
		public String HostName
		{
			get { return hostName; }
		}

		public IPAddress HostIpAddress
		{
			get { return ipAddress; }
		}

		public String ChannelName
		{
			get { return channelName; }
			set { channelName = value; }
		}
    }
}
