using System;
using System.Collections;
using PdeUtilities;

namespace PdeDeviceLib
{
    /// <summary>
    /// Class PdeDevRegister is used to model registers in a device.
    /// </summary>
	[Serializable]
	public class PdeDevRegister : PdeDevObject
	{
		// Data member - Integral value of a given register.
		// <NOTE> Even though a zero length register is allowed in the XML file,
		// it is illegal to create such an object in code.
		protected uint registerValue;

		// If this flag is true, then the register is reserved for internal use.
		protected bool isReserved;

		// Is this a power management register?
		protected bool isPmReg;

		// Is this a shadow data register.
		protected bool isShadowData;

		// Data member - List of PdeDevBitFeild objects.
		protected ArrayList devBitFeildList;

		// Data member - Port to which this register is associated
		protected int PortNum;

		// Data Member stores the address of a register from the
		// beginning of device configuration space. This is determined
		// by offset computation as specified by PCI spec.
		protected uint portAddr;

		// The absolute address on configuration registers on device.
		protected uint absoluteAddressOffset;

		// The address of the eeprom register corresponding to this reg in xml.
		protected uint eepromAddress;

		// The array index internally assigned to this register to identify
		// itself in the list of device registers.
		protected uint internalIndex;

		// Port address offset assigned to  register in the device. This assignment 
		// is carried forward from the XML driver file.
		protected uint portAddressOffset;

		// If true, it means that there is a hole in the device which must be filled
		// by AliasRegisters.
		protected bool holeInDevice;

		// True if initialize sequence in Landyn should load the entire register.
		protected bool isInEeprom;

		// To be set by PdeArbitrator .. to be used while converting from xml 
		// field list information to Landyn
		protected bool removeFromEeprom;

		// To be set to True, if it is confirmed that the register doesnt belong
		// to a port.
		protected bool isStationRegister = false ;

        /// <summary>
        /// Disables reads or write when queried for non management port.
        /// </summary>
		protected bool disableOnNonMgmtPort = false;

        /// <summary>
        /// The name of the port associated with this device register.
        /// </summary>
        protected string portName = "";

		/// <summary>
		/// Copy constructor \ Overloaded constructor for PdeDevRegister class.
		/// Clones the given object.
		/// </summary>
		/// <param name="reg">Register object which is to be copied.</param>
		public PdeDevRegister(PdeDevRegister reg) : base(reg)
		{
			// The list must exist before AddBitFeild runs, because AddBitFeild checks each new
			// field against the list.
			devBitFeildList = new ArrayList();
			
			// Clone BitFeild list.
			foreach (PdeDevBitFeild bf in reg.BitFeildList)
			{
				// Each copied field is bound to this register, not to the source. AddBitFeild also
				// resets it to its Default, so field values are not carried over here.
				AddBitFeild( new PdeDevBitFeild(bf, this) );
			}

			// These copies come after the fields are re-added, so whatever AddBitFeild's
			// SetValue(Default) calls changed is replaced by the source's values.
			registerValue          = reg.registerValue;
			portAddressOffset      = reg.portAddressOffset;
			internalIndex          = reg.internalIndex;
			absoluteAddressOffset     = reg.absoluteAddressOffset;
			isPmReg                = reg.isPmReg;
			isShadowData           = reg.isShadowData;
			isReserved             = reg.isReserved;
			DeviceObjectType       = reg.DeviceObjectType;
			eepromAddress          = reg.EepromAddress;
			PortNum                = reg.PortNum;
			isInEeprom             = reg.IsInEeprom;
			removeFromEeprom       = reg.RemoveFromEeprom;
			isStationRegister      = reg.IsStationRegister;
			holeInDevice           = reg.holeInDevice;
			portAddr               = reg.portAddr;
			portName               = reg.portName;
			disableOnNonMgmtPort   = reg.disableOnNonMgmtPort;

			// Read through the virtual GetValue, so a subclass source supplies its overridden
			// value, and this wins over the assignment above.
			registerValue          = reg.GetValue();
		}

		/// <summary>
		/// Constructor for PdeDevRegister class.
		/// </summary>
		/// <param name="Name">Device register name.</param>
		/// <param name="Identifier">Identifier to set in this object.</param>
		/// <param name="Address">The port address offset of register.</param>
		/// <param name="objType">The device object type being created, Preg, Creg or Reg.</param>
		public PdeDevRegister(string Name, int Identifier, uint Address, PdeDevObjectType objType) : base (Name, Identifier)
		{
			registerValue = DefaultValue;
			devBitFeildList = new ArrayList();
			portAddressOffset = Address;
			// Index and the absolute and EEPROM addresses stay at AddressInvalid until the device
			// builder sets them. PdeDevice.AddRegister uses Index as an array slot, so it must be
			// assigned first.
			internalIndex = AddressInvalid;
			absoluteAddressOffset = AddressInvalid;
			isPmReg = false;
			isShadowData = false;
			isReserved = false;
			holeInDevice = false;
			eepromAddress = PdeDevRegister.AddressInvalid;
			DeviceObjectType = objType;
			isInEeprom = false;
			removeFromEeprom = false;
			isStationRegister = false;
		}
        /// <summary>
        /// Constructor for PdeDevRegister class.
        /// </summary>
        /// <param name="Name">Device register name.</param>
        /// <param name="Identifier">Identifier to set in this object.</param>
        /// <param name="Address">The port address offset of register.</param>
        public PdeDevRegister(string Name, int Identifier, uint Address) : base (Name, Identifier)
		{
			// Same as the four-argument constructor with the type fixed to Register.
			registerValue = DefaultValue;
			devBitFeildList = new ArrayList();
			portAddressOffset = Address;
			internalIndex = AddressInvalid;
			absoluteAddressOffset = AddressInvalid;
			isPmReg = false;
			isShadowData = false;
			isReserved = false;
			holeInDevice = false;
			eepromAddress = PdeDevRegister.AddressInvalid;
			this.DeviceObjectType = PdeDevObjectType.Register;
			isInEeprom = false;
			removeFromEeprom = false;
			isStationRegister = false;
		}
		

		/// <summary>
		/// Gets the shared register value. A shared register 
		/// is when many PdeDevRegisterList objects share the same registerValue
		/// member. In XML schema they were defined to have zero length.
		/// </summary>
		public uint SharedRegister
		{
			// GetValue returns this same field, so a value set through the register or through
			// SetSharedRegister is seen by both.
			get { return registerValue; }
		}

		/// <summary>
		/// Gets the default value of the register.
		/// </summary>
		public uint DefaultValue
		{
			get { return GetDefaultValue();}
		}

		/// <summary>
		/// Gets or sets the reserved flag.
		/// </summary>
		public bool Reserved
		{
			get { return isReserved; }
			set { isReserved = value; }
		}

		/// <summary> 
		/// Gets/Sets if object is a power management register.
		/// </summary>
		public bool PowerManagementRegister
		{
			get { return isPmReg; }
			set { isPmReg = value; }
		}

		/// <summary> 
		/// Gets/Sets if object is a shadow data register.
		/// </summary>
		public bool ShadowRegister
		{
			get { return isShadowData; }
			set { isShadowData = value; }
		}

		/// <summary> 
		/// Gets the ArrayList of BitFeilds stored in this object.
		/// </summary>
		public ArrayList BitFeildList
		{
			get { return devBitFeildList; }
			set { devBitFeildList = value; }
		}

		/// <summary>
		/// Gets or sets the port number of the port where this register
		/// is associated to.
		/// </summary>
		public int Port
		{
			get { return PortNum; }
			set { PortNum = value; }
		}

		/// <summary>
		/// Gets or sets the port address offset of the register object.
		/// </summary>
		public virtual uint PortAddress 
		{
			// This is portAddr, which is separate from portAddressOffset. The constructors and
			// SetAddress set portAddressOffset, and that is what GetAddress returns.
			get { return portAddr; }
			set { portAddr = value; }
		}


		/// <summary>
		/// Gets or sets the name of the port associated with the register object.
		/// </summary>
		public virtual string PortName
		{
			get { return portName; }
			set { portName = value; }
		}

		/// <summary>
		/// Sets the overloaded port address offset.
		/// </summary>
		/// <param name="Address">The address to set in this register.</param>
		public void SetAddress(uint Address)
		{
			portAddressOffset = Address;
		}

		/// <summary>
		/// Gets/Sets the absolute address of the PdeDevRegister. Absolute address is generated
		/// when the constructor is loading the XML driver file. It is the offset of
		/// the register in the device configuration space. Please refer to the
		/// PCI spec for more information.
		/// </summary>
		public uint AbsoluteAddress
		{
			get { return absoluteAddressOffset; }
			set { absoluteAddressOffset = value; }
		}

		/// <summary>
		/// Gets or sets the eeprom address associated with this register.
		/// </summary>
		public uint EepromAddress
		{
			get { return eepromAddress; }
			set { eepromAddress = value; }
		}

		/// <summary>
		/// Gets or sets the index number. This index number is assigned
		/// to this register from the PdeDevice object.
		/// </summary>
		public uint Index
		{
			get { return internalIndex; }
			set { internalIndex = value; }
		}

		/// <summary>
		/// Set if there is a hole in the device. All register that have hole
		/// at the laser overlap address are set to true.
		/// </summary>
		public bool HoleInDevice
		{
			get { return holeInDevice; }
			set { holeInDevice = value; }
		}

		/// <summary>
		/// Flag stores if the register shall be loaded from the eeprom.
		/// </summary>
		public bool IsInEeprom
		{
			get { return isInEeprom; }
			set { isInEeprom = value; }
		}

		/// <summary>
		/// To be used by arbitrator, flag is used to determine if a register should
		/// be removed from the eeprom register set.
		/// </summary>
		public bool RemoveFromEeprom
		{
			get { return removeFromEeprom; }
			set { removeFromEeprom = value; }
		}

		/// <summary>
		/// Gets/Sets flag which decides if the current register is a station register.
		/// </summary>
		public bool IsStationRegister
		{
			get { return isStationRegister; }
			set { isStationRegister = value; }
		}
	
		/// <summary>
		/// Returns the DisableOnNonMgmtPort variable.
		/// </summary>
		public bool DisableOnNonMgmtPort
		{
			get { return disableOnNonMgmtPort; }
			set { disableOnNonMgmtPort = value; }
		}
		/// <summary>
		/// Adds a BitFeild to the ArrayList.
		/// </summary>
		/// <exception cref="PdeDevAddressException">Thrown if Address Range are not mutually exclusive.</exception>
		/// <param name="BitFeild">The PdeDevBitFeild object to be added.</param>
		public virtual void AddBitFeild(PdeDevBitFeild BitFeild)
		{
			// The cast requires a PdeDevBitFeild whose GetAddress returns a BitAddressRange.
			BitAddressRange NewBitFeild = (BitAddressRange) BitFeild.GetAddress();
			string errString;

			// Check if there are any discrepancies in the address range.
			foreach(PdeDevBitFeild bf in devBitFeildList)
			{
				BitAddressRange tmp = (BitAddressRange) bf.GetAddress();

				// Overlap check:..
				// High End inside range or low bit within range of BitFeildList.
				if (NewBitFeild.High <= tmp.High && NewBitFeild.High >= tmp.Low ||
					NewBitFeild.Low  <= tmp.High && NewBitFeild.Low >= tmp.Low )
				{
					errString = string.Format("PdeDevBitFeild Address Range overlap for PdeDevRegister." + Environment.NewLine);
					errString += string.Format("PdeDevBitFeild Address Range [{0}:{1}]." + Environment.NewLine,
						NewBitFeild.High, NewBitFeild.Low);
					errString += string.Format("PdeDevRegister Address :{0}, Name: {1}]" + Environment.NewLine,
						this.AbsoluteAddress.ToString("X"),this.Name);

					// Thrown before the add, so the list is unchanged on failure.
					throw new PdeDevAddressException(errString);
				}
			}
			devBitFeildList.Add(BitFeild);
			// A newly added field always starts at its Default value.
			BitFeild.SetValue(BitFeild.Default);
		}


		/// <summary>
		/// Overridden method, generates a copy of the current PdeDevRegister.
		/// </summary>
		public override object Clone()
		{
			// A deep copy: the bit fields are cloned and bound to the new register, not shared.
			PdeDevRegister tmp = new PdeDevRegister(this);
			return tmp;
		}

		/// <summary>
		/// Sets the shared register, throws exception if BitFeild object passed is not foung
		/// in the list of bitfeild. 
		/// </summary>
		/// <param name="BitFeild">The BitFeild object, on which setting the value has
		/// an overlapping effect.</param>
		/// <param name="SharedRegister">New shared register value.</param>
		public void SetSharedRegister(PdeDevBitFeild BitFeild, uint SharedRegister)
		{
            // Membership uses ArrayList.Contains, that is Equals on the field objects.
            if (!devBitFeildList.Contains(BitFeild))
            {
                throw new PdeFrozenDeviceAccessException("PdeDevBitFeild objects in not part of PdeRegister.");
            }

			this.registerValue = SharedRegister;
		}

		/// <summary>
		/// Overridden method returns the integral value of the register.
		/// </summary>
		/// <returns>uint - Returns the integral value of the register.</returns>
		public override uint GetValue()
		{
			return SharedRegister;
		}

		/// <summary>
		/// Sets the value of the register.
		/// </summary>
		/// <param name="Val">New integral value for this object.</param>
		public override void SetValue(uint Val)
		{
			registerValue = Val;
		}
		
		/// <summary>
		/// Returns a uint representing the address of the register.
		/// </summary>
		/// <returns>uint - PortAddressOffset member is returned.</returns>
		public override System.Object GetAddress()
		{
			// Boxed uint. PdeDevice.Dump unboxes it with (uint), so an override must keep
			// returning a uint.
			return portAddressOffset;
		}

		/// <summary>
		/// Returns the address range covered by this register, the member struct
		/// BitAddreTssRange is returned. Statement below creates an instance of struct
		/// PdeAddress range.
		/// </summary>
		public override PdeAddressRange GetAddressRange()
		{
			// Starts inverted, so a register with no bit fields reports High 0, Low 32.
			PdeAddressRange Addr;
			Addr.High = 0;
			Addr.Low = 32;

			BitAddressRange Temp;

			// Takes the outermost bits only. Example: fields [7:4] and [15:8] give [15:4], and any
			// gap between fields is not shown.
			foreach (PdeDevBitFeild bf in  BitFeildList)
			{
				Temp = (BitAddressRange)bf.GetAddress();
				
				if (Addr.High < Temp.High)
				{
					Addr.High = Temp.High;
				}

				if (Addr.Low > Temp.Low)
				{
					Addr.Low = Temp.Low;
				}
			}

			return Addr;
		}

        /// <summary>
        /// Hides the object from be called by all methods accepting PdeDevRegister as its argument
        /// </summary>
		public override void Hide()
		{
			this.hidden = true;
		}


		/// <summary>
        /// Returns the XMLized form of the string with all its attributes ...
        ///  </summary>
		/// <returns>A string XML representation of the PdeDevObject string.</returns>
		public override string GetObjectDescCoverDepth()
		{
			return GetObjectDescCoverFlat();
		}


		/// <summary>
		/// Overriddes the PdeDevObject's GetObjectDescCoverFlat(). Overridden method, returns a string
		/// containing information about the current PdeDevRegister.
		/// </summary>
		/// <returns>A string containing information about the PdeDevRegister.</returns>
		public override string GetObjectDescCoverFlat()
		{
			string XMLizedString = base.GetObjectDescCoverFlat();
			XMLizedString += string.Format("\tRegister Value\t:{0}\n\tNumBitFeilds\t:{1}\n\t" +
				"PortAddress\t:{2}\n\tAbsolute Addr\t:{3}\n\t",
				registerValue, devBitFeildList.Count, portAddressOffset,
				absoluteAddressOffset);

			return XMLizedString;
		}

		/// <summary>
		/// Returns the default value for the PdeDevRegister. Until now default value is 0.
		/// </summary>
		protected uint GetDefaultValue()
		{
			// Every register currently starts at 0, set in both name-based constructors through
			// DefaultValue.
			uint Ret = 0;
			return Ret;
		}

		// Address of invalid address. Used by internalIndex variable.
		protected static uint AddressInvalid = 0xFFFFFFFF;
	}
}
