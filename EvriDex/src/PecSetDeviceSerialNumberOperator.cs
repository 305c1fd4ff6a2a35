/*
 * Stores a serial number as two 32-bit words, the low word at RegParams.regAddr and the high word
 * four addresses above it.
 */
using System;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetDeviceSerialNumberOperator : PecDeviceOperator
    {

        public PecSetDeviceSerialNumberOperator(PecOperatorType type)
            : base(type)
        {
            if (type != PecOperatorType.SetDeviceSerialNumber)
            {
                throw new Exception("Operator mismatch, type: " + type.ToString());
            }
        }

        public override void Apply(PdeDeviceProxy device, object value)
        {
            object[] values = (object[])value;
            if (values.Length != 2)
                throw new Exception("Incorrect paramerter to apply, class : " + this.GetType().ToString());

            // values[1] is the low word and values[0] the high word, and each must be a boxed
            // uint.
            PdeDevRegister reg = device.Device.GetRegister(RegParams.regAddr);
            reg.SetValue((uint)values[1]);

            reg = device.Device.GetRegister(RegParams.regAddr + 4);
            reg.SetValue((uint)values[0]);
        }

        public override object Reflect(PdeDeviceProxy device)
        {
            UInt32[] result = new UInt32[2];
            // The low word comes through the base read, while the high word is read directly from
            // the second register.
            result[1] = GetOperatorValue(device);

            PdeDevRegister reg = device.Device.GetRegister(RegParams.regAddr + 4);
            result[0] = reg.GetValue();

            return result;
        }
    }
}
