/*
 * Register group tied to a parent device, holding a high/low address range whose setters refuse
 * changes once the parent reports DeviceFrozen. Both constructors mark the object as a
 * RegisterGroup. The copy constructor takes name and identifier through the base copy plus the
 * range values, but binds to the parent passed in rather than the source's parent.
 */
using System;
using PdeUtilities;
using TorraZo;

namespace PdeDeviceLib
{
    [Serializable]
    public class PdeDevRegisterGroup : PdeDevObject
    {
        private PdeDevice parentObject;
        private RegGroupAddressRange groupAddressRange;

        //Constructor
        public PdeDevRegisterGroup(string Name,                                //Name
                      int Identifier,                        //Unique identifier
                      PdeDevice Parent)                     //Parent Module ID.
            : base(Name, Identifier)
        {
            groupAddressRange = new RegGroupAddressRange();
            // The parent must be non-null before either range setter is used, since both setters
            // read its DeviceFrozen flag.
            parentObject = Parent;
            this.DeviceObjectType = PdeDevObjectType.RegisterGroup;
        }

        //Copy constructor
        public PdeDevRegisterGroup(PdeDevRegisterGroup regGroup, PdeDevice parent)
            : base(regGroup)
        {
            parentObject = parent;
            this.DeviceObjectType = PdeDevObjectType.RegisterGroup;
            // The range is written through its own fields, not the properties, so copying works
            // even when the new parent is already frozen.
            groupAddressRange = new RegGroupAddressRange();
            groupAddressRange.High = regGroup.GroupAddressHigh;
            groupAddressRange.Low = regGroup.GroupAddressLow;
        }

        public uint GroupAddressHigh
        {
            get { return groupAddressRange.High; }
            set
            {
                if (parentObject.DeviceFrozen)
                {
                    throw new PdeFrozenDeviceAccessException("Can't modify Address High.");
                }
                groupAddressRange.High = value;
            }
        }

        public uint GroupAddressLow
        {
            get { return groupAddressRange.Low; }
            set
            {
                if (parentObject.DeviceFrozen)
                {
                    throw new PdeFrozenDeviceAccessException("Can't modify Address Low.");
                }
                groupAddressRange.Low = value;
            }
        }
    }
}
