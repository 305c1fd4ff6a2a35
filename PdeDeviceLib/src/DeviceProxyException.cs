/*
 * Exception that carries only a message, with a nested enum whose single member is
 * InvalidDeviceProxy.
 */
using System;

namespace PdeDeviceLib
{
    public class DeviceProxyException : Exception
    {
        #region public enums

        public enum DevExceptionType
        {
            InvalidDeviceProxy,
        }
        #endregion

        #region constructors

        public DeviceProxyException(string msg)
            : base(msg)
        {
        }
        #endregion
    }
}
