/*
 * Shared vocabulary for the device library: enums that classify device objects, chips, families,
 * NT port roles and access outcomes, plus two serializable structs for port attributes and address
 * bounds.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Remoting.Lifetime;


namespace PdeDeviceLib {
    /* This Enum is used exclusively by the base device class' methods to 
     * declare the type of object being dealt with.
    */
    public enum PdeDevObjectType {
        /// <summary>
        /// Object kinds used as tags; PdeDevIllegalRegister sets IllegalRegister and PdeDevBitFeild
        /// sets BitFeild.
        /// </summary>
        BitFeild, Register, IllegalRegister, MiraSpecialRegister, RegisterGroup, Port, Device, Invalid
    }

    /// <summary>
    /// Each chip member's value equals its hex part number, so casting 0x8532 yields Pex8532. A
    /// number with no member still casts without error, but to an unnamed value.
    /// </summary>
    public enum PdeDeviceTypes {
        Pex8532 = 0x8532,
        Pex8524 = 0x8524,
        Pex8516 = 0x8516,
        Pex8517 = 0x8517,
        Pex8518 = 0x8518,
        Pex8512 = 0x8512,
        Pex8508 = 0x8508,
        Pex8114 = 0x8114,
        Pex8111 = 0x8111,
        Pex8112 = 0x8112,
        Pex8548 = 0x8548,
        Pex8547 = 0x8547,
        Pex8533 = 0x8533,
        Pex8525 = 0x8525,
        Pex8509 = 0x8509,
        Pex8505 = 0x8505,
        Pex8648 = 0x8648,
        Pex8647 = 0x8647,
        Pex8632 = 0x8632,
        Pex8624 = 0x8624,
        Pex8616 = 0x8616,
        Pex8612 = 0x8612,
        Pex8604 = 0x8604,
        Pex8606 = 0x8606,
        Pex8608 = 0x8608,
        Pex8609 = 0x8609,
        Pex8617 = 0x8617,
        Pex8613 = 0x8613,
        Pex8614 = 0x8614,
        Pex8618 = 0x8618,
        Pex8619 = 0x8619,
        Pex8615 = 0x8615,
        Pex8696 = 0x8696,
        Pex8680 = 0x8680,
        Pex8664 = 0x8664,
        Pex8649 = 0x8649,
        Pex8636 = 0x8636,
        Pex8625 = 0x8625,
        Pex8700 = 0x8700,
        Pex8748 = 0x8748,
        Pex8747 = 0x8747,
        Pex8732 = 0x8732,
        Pex8724 = 0x8724,
        Pex8716 = 0x8716,
        Pex8712 = 0x8712,
        Pex8408 = 0x8408,
        Pex8416 = 0x8416,
        Pex8605 = 0x8605,
        Pex8603 = 0x8603,
        Pex3382 = 0x3382,
        Pex2380 = 0x2380,
        Pex3380 = 0x3380,
        Pex8749 = 0x8749,
        Pex8733 = 0x8733,
        Pex8725 = 0x8725,
        Pex8713 = 0x8713,
        Pex8717 = 0x8717,
        Pex87D0 = 0x87D0,
        Pex87B0 = 0x87B0,
        Pex87B1 = 0x87B1,
        Pex87A0 = 0x87A0,
        Pex87A1 = 0x87A1,
        /// <summary>
        /// The four non-chip members take 0xFFFF down to 0xFFFC, above every chip value listed.
        /// </summary>
        PexPciType0 = 0xFFFF,
        PexPciType1 = 0xFFFE,
        PexGeneric = 0xFFFD,
        PexInvalid = 0xFFFC
    }

    /// <summary>
    /// Members take the default values 0 upward in declaration order, so inserting one shifts every
    /// later value.
    /// </summary>
    public enum PdeDeviceFamily {
        VegaDeviceFamily, VegaLiteDeviceFamily, PbridgeDeviceFamily,
        SlcBridgeDeviceFamily, AltairDeviceFamily, AltairXLDeviceFamily,
        DenebDeviceFamily, SiriusDeviceFamily, CygnusDeviceFamily,
        DracoDeviceFamily, MiraDeviceFamily, Draco2DeviceFamily, GenericDeviceFamily,
        PciType0DeviceFamily,PciType1DeviceFamily,InvalidDeviceFamily
    }
    
    //ENUM_ENUM_PortType
    public enum PdeNtPortType {
        /// <summary>
        /// Values are reused: NT_Port_Virtual equals NT_Port_Primary (1), and NT_Port_Link equals
        /// NT_Port_Secondary (2). These pairs compare equal, and ToString on 1 or 2 may print
        /// either name.
        /// </summary>
        NT_Port_None = 0, NT_Port_Primary = 1, NT_Port_Secondary = 2,
        NT_Port_Virtual = 1, NT_Port_Link = 2
    }

    //ENUM_ENUM_DeviceAccessStatus
    public enum PdeDeviceAccessStatus {
        /// <summary>
        /// SUCESS is first and so has value 0, the default of an uninitialised status.
        /// </summary>
        SUCESS, ADDRESS_ERROR, DEVICE_ERROR, DEVICE_NOT_FOUND, OPEN_ERROR, INVALID_LENGTH, INVALID
    }

    //ENUM_ENUM_DeviceAccessType
    public enum PdeDeviceAccessType {
        /// <summary>
        /// INVALID is last here, so a default-initialised value is BIN, not INVALID.
        /// </summary>
        BIN, DB, EEPROM, CFG_PROBE_MODE, EYE_DIAGRAM, TXT, INVALID
    }

    //ENUM_ENUM_DeviceAccessMode
    public enum PdeDeviceAccessMode { 
        /// <summary>
        /// Likewise a default-initialised mode is OFFLINE, not INVALID.
        /// </summary>
        OFFLINE, REMOTE, REMOTE_QUERY, REMOTE_I2C_QUERY, EEPROM, INVALID 
    }//enum

    /// <summary>
    /// Port description held in public fields. The address mapper adds Offset to every CSR address
    /// it builds for the port, and ports marked PmPort get no CSR-to-EEPROM entries.
    /// </summary>
    [Serializable]
    public struct PdePortAttributes {
        public int Width;
        public int Number;
        public String Name;
        public int Offset;
        /// <summary>
        /// In the mapper, the first PmPort port's lowest EEPROM address also becomes the PM
        /// register base.
        /// </summary>
        public bool PmPort;
        public bool ShadowPort;
    }

    /*
     * STRUCT_PortAddressRange
     */
    [Serializable]
    struct PortAddressRange {
        public UInt32 High;
        public UInt32 Low;
    }
}
