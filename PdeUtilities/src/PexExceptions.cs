/*
 * Defines device-related exceptions. Each one passes a fixed header and a detail string to
 * PdeDeviceException, which joins them with a newline into Message and keeps the header separately
 * in Header. Catching PdeDeviceException or PdeException covers all of them.
 */
using System;

namespace PdeUtilities
{
    public class PdeDeviceException : PdeException
    {
        public PdeDeviceException(string header, string msg)
            : base(header + Environment.NewLine + msg)
        {
            this.exceptionHeader = header;
        }
    }

    public class PdeUnknownDeviceException : PdeDeviceException
    {
        public PdeUnknownDeviceException(string msg)
            : base("PDE: Unknown Device Type.", msg)
        {
        }
    }

    public class PdeI2CVersionMismatchException : PdeDeviceException
    {
        public PdeI2CVersionMismatchException(string msg)
            : base("PDE: I2C Version Mismatch.", msg)
        {
        }
    }

    public class PdeUnknownPortConfigException : PdeDeviceException
    {
        public PdeUnknownPortConfigException(string msg)
            : base("PDE: Unknown Port Configuration", msg)
        {
        }
    }

    public class PdeUnsupportedException : PdeDeviceException
    {
        public PdeUnsupportedException(string msg)
            : base("PDE: Unsupported Operation", msg)
        {
        }
    }

    public class PdeIllegalDeviceKeySettingException : PdeDeviceException
    {
        public PdeIllegalDeviceKeySettingException(string msg)
            : base("PDE: Illegal Device Key Setting.", msg)
        {
        }
    }

    public class PdePciCabalityException : PdeDeviceException
    {
        public PdePciCabalityException(string msg)
            : base("PDE: Illegal PCI Capability.", msg)
        {
        }
    }

    public class PdeDevAddressException : PdeDeviceException
    {
        public PdeDevAddressException(string msg)
            : base("PDE: Device Address Error.", msg)
        {
        }
    }

    public class PdeDevPortNotFoundException : PdeDeviceException
    {
        /// <summary>
        /// IDs are shown in uppercase hex with zero padding: devId 0x1A becomes 001A and portNum 5
        /// becomes 05. PadLeft never truncates, and a negative int prints as eight hex digits, so
        /// -1 becomes FFFFFFFF.
        /// </summary>
        public PdeDevPortNotFoundException(int devId, int portNum) : base("PDE: Device Port Not Found.", "Device Id: " + devId.ToString("X").PadLeft(4,'0') + ", Port Num:" + portNum.ToString("X").PadLeft(2, '0'))
        {   
        }
    }

    public class PdeFrozenDeviceAccessException : PdeDeviceException
    {
        public PdeFrozenDeviceAccessException(string msg)
            : base("PDE: Frozen Device Access Exception.", msg)
        {
        }
    }

    public class PdeIllegalDeviceStructureException : PdeDeviceException
    {
        public PdeIllegalDeviceStructureException(string msg)
            : base("PDE: Illegal Device Structure Exception.", msg)
        {
        }
    }

    public class PdeDeviceEepromException : PdeDeviceException
    {
        public PdeDeviceEepromException(string msg)
            : base("PDE: EEPROM Exception.", msg)
        {
        }
    }

    public class PdeRegisterAccessException : PdeDeviceException
    {
        /// <summary>
        /// The address is padded to eight hex digits, so 0xBFC becomes 00000BFC. The header thus
        /// carries the device and the address, while msg carries the cause.
        /// </summary>
        public PdeRegisterAccessException(int devId, uint addr, string msg)
            : base(string.Format("PDE: Failed to Access Register: (DevId: {0}, Addr: {1}) ", devId.ToString("X").PadLeft(4,'0'), addr.ToString("X").PadLeft(8,'0')), msg)
        {
        }
    }
    public class PdeEepromTypeMismatchException : PdeDeviceException
    {
        /// <summary>
        /// The header already ends in \n, and the base constructor adds Environment.NewLine after
        /// it, so Message shows an extra line break between header and msg. Header also keeps that
        /// trailing \n.
        /// </summary>
        public PdeEepromTypeMismatchException(string dev0 , string dev1, string msg)
            : base(string.Format("PDE: EEPROM mismatch for Device: {0} and Device: {1}\n", dev0, dev1), msg)
        {
        }
    }
}
