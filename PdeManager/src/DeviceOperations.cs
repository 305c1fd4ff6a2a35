/*
 * Lists the operations the manager can run on a device, covering EEPROM work, register access,
 * diffs, documentation, probing and monitoring, with None as the final value for no operation.
 */
using System.Windows.Forms;
using PdeDeviceLib;
using PdeUtilities;

namespace PdeManager
{
    public enum DeviceOperations
    {
        EepromConfiguration, 
        EepromEditor,
        EepromDiff,
        TextDiff,
        Documentation,
        RegistersPciConfiguration, 
        RegistersMemoryMapped,
        DeviceConsole,
        SearchRemoteDevices,
        ProgramEeprom,
        OpenBinFile,
        SetChipType,
        EepromHexDump,
        ConfigureProbeMode,
        SerdesEyeWidth,
        Exerciser,
        EepromDiffOffline, 
        TreeView,
        GlobalErrorMon,
        ProbeOutputTrace,
        AHBMemoryMappedInterface,
        ScoutGradientPlot,
        EqStatus,
        None
    }
}
