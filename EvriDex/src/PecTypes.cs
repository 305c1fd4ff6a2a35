using System;

namespace EvriDex.PecTypes
{
    /// <summary>
    /// Port configuration of a Vega chip station, by the value of its port configuration register.
    /// </summary>
    public enum PecVegaPortConfig
    {
        /// <summary>
        /// The value is the register value itself: setting 0x4444 stands for itself, so members
        /// can't be renumbered.
        /// </summary>
        PortCfg0x4444 = 0x4444,
        PortCfg0x1600 = 0x1600,
        PortCfg0x8800 = 0x8800,
        PortCfg0x8440 = 0x8440,
        PortCfg0x8422 = 0x8422,
        PortCfg0x8224 = 0x8224,
        PortCfg0x8242 = 0x8242,
        /// <summary>
        /// 0x82222 and 0x44422 need more than 16 bits, so this enum has to keep its int width.
        /// </summary>
        PortCfg0x82222 = 0x82222,
        PortCfg0x44422 = 0x44422
    }

    /// <summary>
    /// Port configuration of an Altair chip station.
    /// </summary>
    public enum PecAltairPortConfig
    {
        PortCfg0x16 = 0x16,
        PortCfg0x88 = 0x88,
        PortCfg0x844 = 0x844,
        PortCfgDefault1 = 0x1000,
        /// <summary>
        /// Implicit values continue from 0x1000, so PortCfgDefault2 is 0x1001 up to PortCfgDefault6
        /// at 0x1005.
        /// </summary>
        PortCfgDefault2,
        PortCfgDefault3,
        PortCfgDefault4,
        PortCfgDefault5,
        PortCfgDefault6
    }

    /// <summary>
    /// Port configuration of a Deneb (and Cygnus, Mira) chip station: the two bits of the station.
    /// </summary>
    public enum PecDenebPortConfig
    {
        PortCfg00 = 0,
        PortCfg01 = 1,
        /// <summary>
        /// The value is the two station bits read as a binary number, so "10" is 2 and "11" is 3.
        /// </summary>
        PortCfg10 = 2,
        PortCfg11 = 3
    }

    /// <summary>
    /// Port configuration of a Draco chip station (only passed on as a number).
    /// </summary>
    public enum PecDracoPortConfig
    {
    }

    /// <summary>
    /// Port configuration of a Sirius chip (only passed on as a number).
    /// </summary>
    public enum PecSiriusPortConfig
    {
    }

    /// <summary>
    /// Port numbers, parsed from "Port" + number.
    /// </summary>
    public enum PecPort
    {
        /// <summary>
        /// Names must stay "Port" plus the number, since they are parsed that way; each value
        /// equals its number (Port17 is 17).
        /// </summary>
        Port0, Port1, Port2, Port3, Port4, Port5, Port6, Port7, Port8,
        Port9, Port10, Port11, Port12, Port13, Port14, Port15, Port16, Port17
    }

    /// <summary>
    /// Mode of a switch, by the value of its mode setting.
    /// </summary>
    public enum PecDeviceMode
    {
        /// <summary>
        /// Values follow declaration order (Transparent 0, DualHost 1, IntelligentAdapater 2);
        /// reordering changes the mode setting they stand for.
        /// </summary>
        Transparent,
        DualHost,
        IntelligentAdapater
    }

    /// <summary>
    /// Kind of a control (PecUserControlBase.ControlType).
    /// </summary>
    public enum PexUserControlTypes
    {
        PexControlEepromConfigMode
    }
}

namespace EvriDex.PecInfo
{
    /// <summary>
    /// Kind of view described by PecViewInfo.
    /// </summary>
    public enum PEC_VIEW_TYPE
    {
    }

    /// <summary>
    /// Device of PecDeviceInfo, the index of its name there.
    /// </summary>
    public enum PEC_DEVICE_TYPE
    {
        /// <summary>
        /// Each value is an index into PecDeviceInfo's names, so inserting a member shifts every
        /// later device.
        /// </summary>
        PEX8532AA, PEX8532BA, PEX8532BB, PEX8524AA, PEX8524BA,
        PEX8524BB, PEX8516AA, PEX8516BA, PEX8516BB
    }
}

namespace EvriDex
{
    /// <summary>
    /// Stations of a chip.
    /// </summary>
    public enum STATIONS
    {
        STATION0,
        STATION1,
        STATION2,
        NONE
    }

    /// <summary>
    /// Columns of PecRegisterDetailsTable, in the order of its grid.
    /// </summary>
    public enum PecRegisterTableColumnType
    {
        /// <summary>
        /// Mask bits are derived from these positions, so reordering moves which column a mask bit
        /// hides.
        /// </summary>
        ExpandingCheck,
        AbsoluteAddress,
        EepromAddress,
        Port,
        PortAddress,
        Range,
        Value,
        WriteButton,
        ReadButton,
        Description
    }

    /// <summary>
    /// Columns of PecRegisterDetailsTable that are hidden: bit n hides column n.
    /// </summary>
    [Flags]
    public enum HidableColumnTypeMask
    {
        Invalid = 0,
        /// <summary>
        /// 1 &lt;&lt; 2 gives 4, the bit for the EEPROM address column.
        /// </summary>
        EepromAddress = 1 << (int)PecRegisterTableColumnType.EepromAddress
    }

    /// <summary>
    /// Columns of PecVarAddrRegTable, in the order of its grid; the value to write is typed
    /// into the Value column and the register's name stands in the Description column.
    /// The names are those a saved .txt file has in its header line.
    /// </summary>
    public enum PecVarAddrRegisterTableColumnType
    {
        ExpandingCheck,
        AbsoluteAddress,
        Port,
        PortAddress,
        Range,
        Value,
        WriteButton,
        ReadButton,
        Description,
        /// <summary>
        /// These aliases share values with Value (5) and Description (8). Parsing either name gives
        /// the same column, but turning the value back into a name may yield either one.
        /// </summary>
        WRITE_PENDING = Value,
        COMPONENT_NAME = Description
    }

    /// <summary>
    /// Columns of PecVarAddrRegTable that are hidden: bit n hides column n.
    /// </summary>
    [Flags]
    public enum PecVarAddrRegisterHideMask
    {
        Invalid = 0
    }

    /// <summary>
    /// Columns of PecEepromEditorForm, in the order of its grid.
    /// </summary>
    public enum PecEepromEditorTableColumn
    {
        ExpandingCheck,
        RemoveRowButton,
        SerialNum,
        MoveUp,
        MoveDown,
        AbsoluteAddress,
        Port,
        Range,
        Value,
        ReadButton,
        Description
    }

    /// <summary>
    /// Device settings that a PecDeviceOperator reads and writes.
    /// </summary>
    public enum PecOperatorType
    {
        SetDeviceMode,
        SetDeviceSerialNumber,
        SetDeviceUpstreamId,
        SetDeviceDownstreamId,
        SetDeviceNtId,
        SetDeviceImplementedSlots,
        SetDeviceUpstreamPort,
        SetDeviceNtPort,
        SetDeviceStation0Cfg,
        SetDeviceStation1Cfg
    }

    /// <summary>
    /// Cells of a lane status row, in column order.
    /// </summary>
    public enum PdeLaneStatusGridCellIndex
    {
        CellIndex_PortId,
        CellIndex_Type,
        CellIndex_Speed,
        CellIndex_LaneUp,
        CellIndex_LaneUnused
    }

    /// <summary>
    /// Columns of the lane status grid whose title has its own colour.
    /// </summary>
    public enum LaneStatusGridCols
    {
        /// <summary>
        /// These equal the cell indexes 2, 3 and 4, so they follow any reordering of
        /// PdeLaneStatusGridCellIndex.
        /// </summary>
        LINK_SPEED = PdeLaneStatusGridCellIndex.CellIndex_Speed,
        LANES_UP = PdeLaneStatusGridCellIndex.CellIndex_LaneUp,
        LANES_DOWN = PdeLaneStatusGridCellIndex.CellIndex_LaneUnused
    }

    /// <summary>
    /// One row of the lane status grid: a port and its lanes up and unused.
    /// </summary>
    public struct LaneStatusRowFields
    {
        public int portNum;
        public int numUp;
        public int numUnused;
    }

    /// <summary>
    /// AHB module of a quad, written into the AHB access control register.
    /// </summary>
    public enum AHB_BANKS
    {
        CMU0
    }
}
