/*
 * Implements the abstract remote API of PdeRemLib by forwarding calls to native exports of
 * pde_cam_mgr.dll, which are declared here through P/Invoke. Most overrides pass their arguments
 * straight through and return the native RETURN_CODE unchanged. A few add logic of their own: the
 * I2C scan filters addresses, the two block reads loop over single-word reads, and the
 * subordinate-key, port and station queries turn failed or empty results into
 * BRITETOR_UNSUPPORTED. IoRead and IoWrite answer BRITETOR_UNSUPPORTED without calling the driver,
 * and GetVersion is static, so it needs no instance.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace TorraZo
{
	/// <summary>
	/// Driver-backed implementation of PdeRemLib. It adds no fields, so every override depends only
	/// on its arguments, the base class limits and the native library.
	/// </summary>
	[Serializable]
	public class PdeRemCmnApi: PdeRemLib
	{
		/* Get PDE driver version */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_get_revision_info( ref PDE_REVISION rev );

		/* Scan the broadcast bus for devices */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_i2c_scan_for_device( PDECAM_I2C_MODE_PROPS props );


		/* The Remote Functions are as follows */

		/* Get number of devices in the system */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern UInt32 pdecam_get_number_of_devices( PCI_DEVICE_TYPE dev_type );

		/* Get device key */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_get_device_key( UInt32 device_handle, ref BRITETOR_DEVICE_KEY key );

		/* Config Read/Write PEX register */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_pci_register_read( UInt32 device_handle, UInt32 offset, ref UInt32 reg );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_pci_register_write( UInt32 device_handle, UInt32 offset, UInt32 reg );

		/* Port Config Read/Write */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_port_config_read( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_port_config_write( UInt32 deviceHandle, UInt32 offset, UInt32 reg );

		/**************************************************
		 * Kernel addresses are defined as 64-bit entities
		 * The following API's don't support the type and thus
		 * would require special attention to the target
		 * device address assigned to this host
		 ***************************************************/

		/* Memory Mapped  Read/Write */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_mmap_register_read( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_mmap_register_write( UInt32 deviceHandle, UInt32 offset, UInt32 reg );

		/* EEPROM access/maintenance functions */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern PDE_EEPROM_STATUS pdecam_eeprom_present( UInt32 device_handle, ref RETURN_CODE pRc );

		/// <summary>
		/// Unlike pdecam_eeprom_present, this probe returns a plain Boolean and reports the driver
		/// status only through pRc.
		/// </summary>
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern Boolean pdecam_eeprom_probe( UInt32 device_handle, ref RETURN_CODE pRc );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_eeprom_read( UInt32 device_handle, UInt32 offset, ref UInt32 value );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_eeprom_write( UInt32 device_handle, UInt32 offset, UInt32 value );

		/* CRC access functions */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pde_cam_eeprom_crc_udpdate( UInt32 device_handle, ref UInt32 crc, bool update_eeprom );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pde_cam_eeprom_crc_get( UInt32 device_handle, ref UInt32 crc, ref UInt32 status );

		/* Other Access Functions */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_get_port_info( UInt32 deviceHandle, bool refresh, ref BRITETOR_PORT_INFO portInfo );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_get_bar_properties( UInt32 deviceHandle, UInt32 barIndex, ref BRITETOR_BAR_PROPERTIES barProperties  );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_pci_bar_map( UInt32 deviceHandle, UInt32 barIndex, ref UInt32 barVa );

		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_pci_bar_unmap( UInt32 deviceHandle, UInt32 barVa);

		/* FetchRID : API to fetch the requestor ID statically */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_fetch_rid( UInt32 deviceHandle, Boolean bRead, ref UInt32 reqId );

		/* Modify the device type */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_set_device_type( UInt32 deviceHandle, ref BRITETOR_DEVICE_KEY key );

		/* Get I2c version */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_get_i2c_version( UInt16 i2cPort, ref PDE_I2C_VERSION i2cVersion );

		/* Get subordinate device Keys */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_get_subordinate_device_keys( UInt32 device_handle, [In, Out]BRITETOR_DEVICE_KEY[] skeys, ref UInt32 num );

		/* Get the ports attached to the device */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_get_ports( UInt32 device_id, [In, Out]UInt32[] ports, ref UInt32 num_ports );

		/* Get number of stations */
		[ DllImport( "pde_cam_mgr.dll" )]
		public static extern RETURN_CODE pdecam_get_num_stations( UInt32 device_id, ref UInt32 num_stations );
		 
		/* Marshalling happens by value and thus static is required to transfer
		 * memory across the Daemon and process instance
		 */
		public static RETURN_CODE GetVersion( ref PDE_REVISION rev )
		{
			return pdecam_get_revision_info( ref rev );
		}

		/// <summary>
		/// Returns BRITETOR_UNSUPPORTED without touching the driver when the address is out of
		/// range; otherwise it returns the driver's own code.
		/// </summary>
		public override RETURN_CODE ScanI2cSlaveDevice  	( UInt16 slaveAddr, UInt32 i2cPort, UInt32 clockRate )
		{
			RETURN_CODE status = RETURN_CODE.BRITETOR_UNSUPPORTED;
			PDECAM_I2C_MODE_PROPS props = new PDECAM_I2C_MODE_PROPS();

			// The props field is 16 bits wide, so only the low half of i2cPort survives; for
			// example 0x10002 becomes port 2.
			props.I2cPort = ( UInt16 ) ( i2cPort & 0xffff );
			props.SlaveAddr = slaveAddr;
			props.ClockRate = clockRate;
			// Only 7-bit addresses 0 to 0x7F reach the driver; 0x80 or higher keeps the
			// BRITETOR_UNSUPPORTED default.
			if( slaveAddr < 0x80 )
				status = pdecam_i2c_scan_for_device( props );
			return status;
		}

		public override RETURN_CODE GetNumberOfDevices	( ref UInt32 numDevices )
		{
			RETURN_CODE rc = RETURN_CODE.BRITETOR_SUCCESS;

			// The count is the native return value, and only BRITETOR_PEX_DEVICE entries are
			// counted; rc is never changed, so this method always reports success, even when the
			// count is 0.
			numDevices = pdecam_get_number_of_devices( PCI_DEVICE_TYPE.BRITETOR_PEX_DEVICE );
			return rc;
		}

		public override RETURN_CODE GetDeviceInfo	( UInt32 deviceHandle, ref BRITETOR_DEVICE_KEY deviceKey )
		{
			RETURN_CODE rc;

			rc = pdecam_get_device_key( deviceHandle, ref deviceKey );
			return rc;
		}

		/* PCIe configuration space register access */
		public override RETURN_CODE ConfigRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg )
		{
			return pdecam_pci_register_read( deviceHandle, offset, ref reg );
		}

		public override RETURN_CODE ConfigWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 reg )
		{
			return pdecam_pci_register_write( deviceHandle, offset, reg );
		}

		public override RETURN_CODE PortConfigRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg )
		{
			return pdecam_port_config_read( deviceHandle, offset, ref reg );
		}

		public override RETURN_CODE PortConfigWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 reg )
		{
			return pdecam_port_config_write( deviceHandle, offset, reg );
		}

		/* Memory mapped space register access */
		public override RETURN_CODE MemRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg )
		{
			return pdecam_mmap_register_read( deviceHandle, offset, ref reg );
		}

		/// <summary>
		/// Reads num consecutive 32-bit registers with the byte offset stepping by 4; offset 0x100
		/// and num 3 reads 0x100, 0x104 and 0x108. The returned code is that of the last read only,
		/// so callers must inspect failedbuf for earlier failures. With num 0 the loop is skipped
		/// and BRITETOR_INVALID_REGISTER is returned with an empty buf.
		/// </summary>
		public override RETURN_CODE MemBlockRead	( UInt32 deviceHandle, UInt32 offset, UInt32 num, ref UInt32[] buf, ref UInt32[] failedbuf)
		{
			RETURN_CODE rc = RETURN_CODE.BRITETOR_INVALID_REGISTER;

			// for now do a normal register read
			buf = new UInt32[ num ];

			UInt32 tmpreg = 0;
			// Counts failures and is also the next free slot in failedbuf; while it is 0,
			// failedbuf is left as the caller passed it.
			UInt32 failedreg = 0;

			for( UInt32 i = 0; i < num; i ++ )
			{
				rc = pdecam_mmap_register_read( deviceHandle, ( offset +( i * 4 )), ref tmpreg );
				if( rc != RETURN_CODE.BRITETOR_SUCCESS )
				{
					/* Lazy allocation */
					if( failedreg == 0 )
						failedbuf = new UInt32[ num ];
						
					// Stores the byte offset of the failed register, not the loop index; slots
					// past the failure count stay 0.
					failedbuf[ failedreg ] = offset + ( i * 4 );
					failedreg ++;
				}
				buf[ i ] = tmpreg;
			}
			return rc;
		}

		public override RETURN_CODE MemWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 reg )
		{
			return pdecam_mmap_register_write( deviceHandle, offset, reg );
		}

		/// <summary>
		/// I/O space access is not offered through this driver, so reg is left untouched.
		/// </summary>
		public override RETURN_CODE IoRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 reg )
		{
			return RETURN_CODE.BRITETOR_UNSUPPORTED;
		}

		public override RETURN_CODE IoWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 reg )
		{
			return RETURN_CODE.BRITETOR_UNSUPPORTED;
		}

		/* EEPROM access funcitons */
		public override PDE_EEPROM_STATUS EepromPresent(UInt32 deviceHandle)
		{
			// Both initial values are overwritten by the native call; the driver code written into
			// rc is dropped, and callers see only the EEPROM status.
			RETURN_CODE rc = RETURN_CODE.BRITETOR_EEPROM_NOT_PRESENT;
			PDE_EEPROM_STATUS status = PDE_EEPROM_STATUS.PDE_EEPROM_STATUS_INVALID;

			status = pdecam_eeprom_present( deviceHandle, ref rc );
			return status;
		}

		public override Boolean ProbeEepromPresence ( UInt32 deviceHandle )
		{
			RETURN_CODE rc = RETURN_CODE.BRITETOR_EEPROM_NOT_PRESENT;
			Boolean bStatus = false;

			// As in EepromPresent, the driver code in rc is discarded and only the Boolean result
			// is returned.
			bStatus = pdecam_eeprom_probe( deviceHandle, ref rc );
			return bStatus;
		}

		public override RETURN_CODE EepromRead	( UInt32 deviceHandle, UInt32 offset, ref UInt32 value )
		{
			return pdecam_eeprom_read( deviceHandle, offset, ref value );
		}

		public override RETURN_CODE EepromWrite	( UInt32 deviceHandle, UInt32 offset, UInt32 value )
		{
			return pdecam_eeprom_write( deviceHandle, offset, value );
		}

		public override RETURN_CODE EepromCrcUpdate	( UInt32 deviceHandle, ref UInt32 crc, Boolean bUpdateEeprom )
		{
			return pde_cam_eeprom_crc_udpdate( deviceHandle, ref crc, bUpdateEeprom );
		}

		/* API to Get/Update CRC from EEPROM */
		public override RETURN_CODE GetEepromCrc ( UInt32 device_handle, ref UInt32 crc)
		{
			// Receives the driver's extra status word, which is not passed on; callers get only
			// crc and the return code.
			UInt32 status = 0;

			return pde_cam_eeprom_crc_get( device_handle, ref crc, ref status );
		}

		/* Perform Block Reads on the EEPROM */
		public override RETURN_CODE EepromBlockRead	( UInt32 deviceHandle, UInt32 offset, UInt32 num, ref UInt32[] buf )
		{
			// Unlike MemBlockRead, the offset advances by 1 per word, so offset 10 and num 3 reads
			// 10, 11 and 12. The first failed read ends the method with that code, leaving the
			// later entries of buf at 0. With num 0, the method returns BRITETOR_INVALID_REGISTER
			// and an empty buf.
			RETURN_CODE rc = RETURN_CODE.BRITETOR_INVALID_REGISTER;

			// for now do a normal register read
			buf = new UInt32[ num ];

			UInt32 tmpreg = 0;

			for( UInt32 i = 0; i < num; i ++ )
			{
				rc = pdecam_eeprom_read( deviceHandle, offset + i, ref tmpreg );
				if( rc != RETURN_CODE.BRITETOR_SUCCESS )
				{
					// The printed end address is offset plus num, one past the last word
					// requested.
					Console.Out.WriteLine( "Block Read Failed: Start Addr: {0}, End Addr: {1}", offset, ( offset + num ) );
					return rc;
				}
				buf[ i ] = tmpreg;
			}
			return rc;
		}

		/* Additional Access functions */
		public override RETURN_CODE GetPortInfo	( UInt32 deviceHandle, Boolean refresh, ref BRITETOR_PORT_INFO portInfo )
		{
			return pdecam_get_port_info( deviceHandle, refresh, ref portInfo );
		}

		public override RETURN_CODE GetBarProperties	( UInt32 deviceHandle, UInt32 barIndex, ref BRITETOR_BAR_PROPERTIES barProperties  )
		{
			return pdecam_get_bar_properties( deviceHandle, barIndex, ref barProperties );
		}

		public override RETURN_CODE PciBarMap	( UInt32 deviceHandle, UInt32 barIndex, ref UInt32 barVa )
		{
			return pdecam_pci_bar_map( deviceHandle, barIndex, ref barVa );
		}

		public override RETURN_CODE PciBarUnMap	( UInt32 deviceHandle, UInt32 barVa)
		{
			return pdecam_pci_bar_unmap( deviceHandle, barVa );
		}

		public override RETURN_CODE FetchRID( UInt32 deviceHandle, Boolean bRead, ref UInt32 reqId)
		{
			return pdecam_fetch_rid( deviceHandle, bRead, ref reqId );
		}

		public override RETURN_CODE SetDeviceType ( UInt32 deviceHandle, ref BRITETOR_DEVICE_KEY deviceKey )
		{
			return pdecam_set_device_type( deviceHandle, ref deviceKey );
		}

		public override RETURN_CODE GetI2cVersion ( UInt16 i2cPort, ref PDE_I2C_VERSION i2cVersion )
		{
			RETURN_CODE rc;

			rc = pdecam_get_i2c_version( i2cPort, ref i2cVersion );
			return rc;
		}

		/* Get subordinate device keys */
		public override RETURN_CODE GetSubordianteDeviceKeys( UInt32 deviceHandle, ref BRITETOR_DEVICE_KEY[] skeys, ref UInt32 num )
		{
			RETURN_CODE rc = RETURN_CODE.BRITETOR_UNSUPPORTED;

			// num goes in as the array capacity (MaxSubordianteKeys) and comes back as whatever
			// count the driver writes. On success, skeys keeps its full length, and only num tells
			// the caller how many keys were reported.
			num = MaxSubordianteKeys;
			skeys = new BRITETOR_DEVICE_KEY[ num ];

			rc = pdecam_get_subordinate_device_keys( deviceHandle, skeys, ref num );
			// A driver error and a zero count are treated alike: skeys becomes null, num becomes
			// 0, and the driver's own error code is replaced by BRITETOR_UNSUPPORTED.
			if(( rc != RETURN_CODE.BRITETOR_SUCCESS ) || ( num == 0 ))
			{
				skeys = null;
				num = 0;
				rc = RETURN_CODE.BRITETOR_UNSUPPORTED;
			}

			return rc;
		}

		/* Get all the ports on the device */
		public override RETURN_CODE GetPorts( UInt32 deviceId, ref UInt32[] ports, ref UInt32 numPorts )
		{
			RETURN_CODE rc = RETURN_CODE.BRITETOR_UNSUPPORTED;

			// The same capacity-in, count-out pattern as GetSubordianteDeviceKeys, using MAX_PORTS
			// (36) entries.
			numPorts = MAX_PORTS;
			ports = new UInt32[ numPorts ];

			rc = pdecam_get_ports( deviceId, ports, ref numPorts );
			if(( rc != RETURN_CODE.BRITETOR_SUCCESS )|| ( numPorts == 0 ))
			{
				ports = null;
				numPorts = 0;
				rc = RETURN_CODE.BRITETOR_UNSUPPORTED;
			}

			return rc;
		}

		public override RETURN_CODE GetNumStations( UInt32 deviceId, ref UInt32 numStations )
		{
			RETURN_CODE rc = RETURN_CODE.BRITETOR_UNSUPPORTED;

			// The count is cleared before the call. On failure it is not reset afterwards, so it
			// holds whatever the driver left while rc becomes BRITETOR_UNSUPPORTED.
			numStations = 0;
			rc = pdecam_get_num_stations( deviceId, ref numStations );

			if(( rc != RETURN_CODE.BRITETOR_SUCCESS )
				|| ( numStations == 0 ))
			{
				rc = RETURN_CODE.BRITETOR_UNSUPPORTED;
			}


			return rc;
		}

	} /* End of PdeRemCmnApi class */
}
