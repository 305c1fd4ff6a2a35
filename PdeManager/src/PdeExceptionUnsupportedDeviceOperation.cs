/*
 * Exception whose message is built from the DeviceOperations value's name, followed by "not
 * supported".
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace PdeManager
{
	public class PdeExceptionUnsupportedDeviceOperation : Exception
	{
		public PdeExceptionUnsupportedDeviceOperation( DeviceOperations op) : base ( "Device Operation : " + op.ToString() + " not supported" ) {}
	}
}
