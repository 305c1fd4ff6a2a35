using System;
using System.Windows;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.Schema;

namespace PdeManager
{
	/// <summary>
	/// This class stores the member variables of one ProbeMode config control that are required as GUI component and
	/// to access probe mode specific device registers.
	/// </summary>
	[Serializable]
	public class PdeProbeModeCfgControlObj
	{
		/// <summary>
		/// With [Serializable], these private field names form the serialized layout, so renaming
		/// one affects stored data.
		/// </summary>
		private string ctrlName;
		private string register;
		private PdeUtilities.BitAddressRange bitRange;
		private string[] names;
		private string[] values;
		private uint defaultValue;
		private uint baseMask;

		/// <summary>
		/// Leaves strings and arrays null and numbers zero until the setters fill them.
		/// </summary>
		public PdeProbeModeCfgControlObj()
		{}

		public string ControlName
		{
			get
			{
				return ctrlName;
			}
			set
			{
				ctrlName = value;
			}
		}

		public string RegisterAddress
		{
			get
			{
				return register;
			}
			set
			{
				register = value;
			}
		}

		public PdeUtilities.BitAddressRange BitRange
		{
			get
			{
				return bitRange;
			}
			set
			{
				bitRange = value;
			}
		}

		/// <summary>
		/// The array reference is stored and returned as is, so caller edits show here.
		/// </summary>
		public string[] Names
		{
			get
			{
				return names;
			}
			set
			{
				names = value;
			}
		}

		public string[] Values
		{
			get
			{
				return values;
			}
			set
			{
				values = value;
			}
		}

		public uint DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
			}
		}

		public uint BaseMask
		{
			get
			{
				return baseMask;
			}
			set
			{
				baseMask = value;
			}
		}
	}
}
