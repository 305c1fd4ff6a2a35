/*
 * Serializable record that pairs a device number, fixed at construction, with a string-to-string
 * port map that stays null until Ports is set.
 */
using System;
using System.Collections.Generic;

namespace PdeManager
{
    [Serializable]
    public class PdeDeviceArch
    {
	uint number;
        Dictionary<string,string> ports;

    public PdeDeviceArch(uint number)
    {
            this.number = number;
    }
        public uint Number
        {
            get { return number; }
        }
    public Dictionary<string,string> Ports
    {

        get { return ports; }
        set { ports = value; }
    }

    }

}
