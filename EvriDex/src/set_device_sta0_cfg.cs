/*
 * Two device operators read and write a PecVegaPortConfig value, one for station 0 and one for
 * station 1. Each constructor accepts only its own operator type. Apply and Reflect first set Port
 * (0 or 8), then write the enum as a uint through SetOperatorValue or read it back through
 * GetOperatorValue.
 */
using System;
using EvriDex.PecTypes;
using PdeDeviceLib;

namespace EvriDex
{
    public class PecSetDeviceStation0CfgOperator : PecDeviceOperator
    {
        /// <summary>
        /// Throws a plain Exception naming the type for anything but SetDeviceStation0Cfg, so a
        /// mismatched type can't build this operator.
        /// </summary>
        public PecSetDeviceStation0CfgOperator(PecOperatorType type)
            : base(type)
        {
            if (type != PecOperatorType.SetDeviceStation0Cfg)
            {
                throw new Exception("Operator mismatch, type: " +
                    type.ToString());
            }
        }

        /// <summary>
        /// value must box a PecVegaPortConfig, otherwise the cast throws InvalidCastException.
        /// </summary>
        public override void Apply(PdeDeviceProxy device, object value)
        {
            // Port is reassigned on every call, before the value is written.
            Port = 0;
            PecVegaPortConfig portCfg = (PecVegaPortConfig)value;
            if (device.Key.PciDeviceId == 34084L)
            {
                switch (portCfg)
                {
                    case PecVegaPortConfig.PortCfg0x4444:
                        portCfg = PecVegaPortConfig.PortCfg0x4444;
                        break;

                    case PecVegaPortConfig.PortCfg0x8800:
                        portCfg = PecVegaPortConfig.PortCfg0x8800;
                        break;
                }
            }
            // The enum is stored as its numeric uint value.
            SetOperatorValue(device, (uint)portCfg);
        }

        public override object Reflect(PdeDeviceProxy device)
        {
            // Reads use the same Port 0 as writes, so Reflect returns what Apply stored.
            Port = 0;
            PecVegaPortConfig portCfg =(PecVegaPortConfig)GetOperatorValue(device);
            if (device.Key.PciDeviceId == 34084L)
            {
                switch (portCfg)
                {
                    case PecVegaPortConfig.PortCfg0x4444:
                        portCfg = PecVegaPortConfig.PortCfg0x4444;
                        break;

                    case PecVegaPortConfig.PortCfg0x8800:
                        portCfg = PecVegaPortConfig.PortCfg0x8800;
                        break;
                }
            }
            return portCfg;
        }
    }
    
    public class PecSetDeviceStation1CfgOperator : PecDeviceOperator
    {
        public PecSetDeviceStation1CfgOperator(PecOperatorType type)
            : base(type)
        {
            // Only SetDeviceStation1Cfg is accepted; any other type throws.
            if (type != PecOperatorType.SetDeviceStation1Cfg)
            {
                throw new Exception("Operator mismatch, type: " +
                    type.ToString());
            }
        }

        public override void Apply(PdeDeviceProxy device, object value)
        {
            // Station 1 uses Port 8 where station 0 uses Port 0.
            Port = 8;
            PecVegaPortConfig portCfg = (PecVegaPortConfig)value;
            SetOperatorValue(device, (uint)portCfg);
        }

        public override object Reflect(PdeDeviceProxy device)
        {
            Port = 8;
            // Unlike station 0, there is no device-id check; the read value is returned as the
            // enum.
            PecVegaPortConfig portCfg = (PecVegaPortConfig)GetOperatorValue(device);
            
            return portCfg;
        }
    }
}
