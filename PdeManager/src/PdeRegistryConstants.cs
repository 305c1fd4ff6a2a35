/*
 * Names registry entries and the three kinds of probe selection.
 */
namespace PdeManager
{
    public enum PdeRegistryEntries
    {
        PATH,
        Invalid
        
    }

    public enum ProbeObjType
    {
        OutSelect,
        StationSelect,
        ModuleSelect
    }
}
