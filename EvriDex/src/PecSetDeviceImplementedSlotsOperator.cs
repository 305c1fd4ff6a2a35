/*
 * Stores one flag per device port, 1 for an implemented slot and 0 otherwise, and reads back the
 * implemented ports as names such as "Port3".
 */
using System;
using System.Collections.Generic;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetDeviceImplementedSlotsOperator : PecDeviceOperator
    {

        public PecSetDeviceImplementedSlotsOperator(PecOperatorType type)
            : base(type)
        {
            if (type != PecOperatorType.SetDeviceImplementedSlots)
            {
                throw new Exception("Operator mismatch, type: " + type.ToString());
            }
        }

        public override void Apply(PdeDeviceProxy device, object value)
        {
            // Expects an object array of strings. Every device port starts as not implemented, so
            // a port left out of the list is cleared.
            object[] values = (object[]) value;

            Dictionary <int, bool  > allPorts = new Dictionary<int,bool>();

            foreach (PdeDevPort port in device.Ports)
                allPorts[port.Number] = false;

            int portNum;
            foreach ( String name in values )
            {
                
                portNum = -1;
                // The first four characters are dropped without being checked, so "Slot5" also
                // marks port 5. Names that do not parse, or that name a port the device lacks, are
                // ignored, and a name shorter than four characters throws
                // ArgumentOutOfRangeException.
                if (int.TryParse(name.Substring("Port".Length), out portNum) && allPorts.ContainsKey(portNum)  )
                {
                    allPorts[portNum] = true;
                }
            }

            foreach (KeyValuePair<int, bool> pair in allPorts)
            {
                Port = pair.Key;
                if (pair.Value)
                {
                    SetOperatorValue(device, 1);
                }
                else 
                {
                    SetOperatorValue(device, 0);
                }
            }
        }

        public override object Reflect(PdeDeviceProxy device)
        {
            List<String> implemented = new List<string> () ;
            uint valueMask;
            foreach (PdeDevPort port in device.Ports)
            {
                Port = port.Number;
                valueMask = GetOperatorValue(device);
                // Any nonzero register value counts as implemented.
                if (valueMask != 0)
                {
                    implemented.Add (string.Format ( "Port" + Port.ToString() ) );
                }
            }
            String[] result = new String[implemented.Count];
            int i = 0;
            foreach (string s in implemented)
            {
                result[i++] = s;
            }
            return result;
        }
    }
}
