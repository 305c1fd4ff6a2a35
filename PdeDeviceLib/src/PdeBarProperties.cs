/*
 * Holds a private copy of a driver BAR properties record and exposes only its BAR value and size,
 * read-only. The copying constructor moves five fields one by one into a fresh record. The
 * parameterless constructor fills the same fields with zero or false.
 */
using System;

using TorraZo;

namespace PdeDeviceLib
{
    /// <summary>
    /// This object contains the properties of a BAR register
    /// of a BRITETOR driver
    /// </summary>
    public class PdeBarProperties
    {
        TorraZo.BRITETOR_BAR_PROPERTIES barProperties;

        public PdeBarProperties(TorraZo.BRITETOR_BAR_PROPERTIES props)
        {
            barProperties = new TorraZo.BRITETOR_BAR_PROPERTIES();
            barProperties.BarValue = props.BarValue;
            barProperties.bIoSpace = props.bIoSpace;
            barProperties.b64bit = props.b64bit;
            barProperties.Physical = props.Physical;
            barProperties.Size = props.Size;
        }
        public PdeBarProperties()
        {
            barProperties = new TorraZo.BRITETOR_BAR_PROPERTIES();
            barProperties.BarValue = 0;
            barProperties.bIoSpace = false;
            barProperties.b64bit = false;
            barProperties.Physical = 0;
            barProperties.Size = 0;
        }
        public UInt32 BarValue
        {
            get { return barProperties.BarValue; }
        }
        /// <summary>
        /// Size is 64-bit while BarValue is 32-bit, as each getter returns its record field
        /// directly.
        /// </summary>
        public UInt64 Size
        {
            get { return this.barProperties.Size; }
        }
    }
}
