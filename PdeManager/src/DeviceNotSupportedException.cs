/*
 * Exception carrying only a caller-supplied message, passed unchanged to the base Exception.
 */
using System;

namespace PdeManager
{
	public class DeviceNotSupportedException : Exception
	{
		public DeviceNotSupportedException(string msg) : base(msg)
		{
		}
	}
}
