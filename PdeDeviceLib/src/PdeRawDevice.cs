/*
 * Captures each device register's raw value into a serializable array, indexed like the device's
 * register list, and hands that array back to the device on load.
 */
using System;

namespace PdeDeviceLib
{
    [Serializable]
    public class PdeRawDevice
    {
        uint[] registerValues = new uint[0];

        public PdeRawDevice()
        {

        }

        public void saveDevice(PdeDevice device)
        {
            PdeDevRegister[] devRegisterList = device.DevRegisterList;
            // Until saveDevice runs, the array is empty, so loadDevice passes an empty array.
            registerValues = new uint[devRegisterList.Length];
            for (int i = 0; i < devRegisterList.Length; i++)
            {
                registerValues[i]
                    = devRegisterList[i].SharedRegister;
            }
        }

        public void loadDevice(PdeDevice device)
        {
            device.SetRegisterListValues(this.registerValues);
        }
    }
}
