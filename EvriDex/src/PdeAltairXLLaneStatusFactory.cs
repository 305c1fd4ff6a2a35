/*
 * Fills the port-width table inherited from PdeAltairLaneStatusFactory for two device types,
 * mapping each port index to a lane width. The outer switch chooses the device and the inner
 * switch the port configuration. A Pex8505 gets five entries keyed 0 to 4, and a Pex8509 gets
 * eight entries keyed 0 to 7. Any other device type leaves the table as it was, with no error. An
 * unknown configuration for either listed device throws PdeUnknownPortConfigException.
 */
using System.Windows.Forms;

using PdeManager;
using PdeUtilities;
using PdeDeviceLib;

namespace EvriDex
{
    public class PdeAltairXLLaneStatusFactory : PdeAltairLaneStatusFactory
    {
        public PdeAltairXLLaneStatusFactory()
        {
            
        }

        /// <summary>
        /// nextIndex is pre-incremented on every add after the first, so keys run 0, 1, 2 and
        /// onward in the order of the lines.
        /// </summary>
        public override void ConstructPortWidthMap(PdeDeviceTypes deviceNum, STATIONS station, PecTypes.PecAltairPortConfig portConfigInt)
        {
            int nextIndex = 0;
            // There is no default arm for deviceNum, so an unlisted device type returns without
            // adding anything.
            switch(deviceNum)
            {
                case PdeDeviceTypes.Pex8505:
                    switch(portConfigInt)
                    {
                        // Every one of the five ports gets width 1.
                        case PecTypes.PecAltairPortConfig.PortCfg0x844:
                            DevPortWidthMap.Add(nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            break;
                        // Differs from PortCfg0x844 only in giving port 0 width 2 and port 4 width
                        // 0.
                        case PecTypes.PecAltairPortConfig.PortCfg0x16:
                            DevPortWidthMap.Add(nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        // Example: ports 0 to 4 get widths 2, 2, 1, 0, 0.
                        case PecTypes.PecAltairPortConfig.PortCfg0x88:
                            DevPortWidthMap.Add(nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        // The message carries the configuration's numeric value, so the rejected
                        // case can be identified.
                        default:
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                    }
                    break;

                // Pex8509 accepts a fourth configuration, PortCfgDefault1, which the Pex8505
                // branch rejects.
                case PdeDeviceTypes.Pex8509:
                    switch(portConfigInt)
                    {
                        case PecTypes.PecAltairPortConfig.PortCfg0x844:
                            DevPortWidthMap.Add(nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            break;
                        case PecTypes.PecAltairPortConfig.PortCfg0x16:
                            DevPortWidthMap.Add(nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        // Ports 0 and 1 get width 2, ports 2 to 5 width 1, and ports 6 and 7 width
                        // 0.
                        case PecTypes.PecAltairPortConfig.PortCfg0x88:
                            DevPortWidthMap.Add(nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 2);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        // Port 0 gets width 4, ports 1 to 4 width 1, and ports 5 to 7 width 0.
                        case PecTypes.PecAltairPortConfig.PortCfgDefault1:
                            DevPortWidthMap.Add(nextIndex, 4);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 1);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            DevPortWidthMap.Add(++nextIndex, 0);
                            break;
                        default:
                            throw new PdeUnknownPortConfigException("Unknwon port configuration {" + ((uint)portConfigInt).ToString() + "} for this device.");
                    }
                    break;                    
            }
        }
    }
}
