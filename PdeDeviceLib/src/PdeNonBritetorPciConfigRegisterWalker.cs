using System;
using System.Collections.Generic;
using PdeUtilities;

namespace PdeDeviceLib 
{
	/// <summary>
	/// The walker to get the config registers of Non BRITETOR based Pex pciConfig registers.
	/// </summary>
	public class PdeNonBritetorPciConfigRegisterWalker:PdeDevRegiseterWalker
	{
	    // this delegate works for all type of capability type and built capability list with reference to the data
	    // available in the config database.
        public delegate void BuildCapabilityList ( PdePciCapability2 capability, 
                                                   uint basePointer, 
                                                   uint initialControlValue, 
                                                   PdeDevRegister[] capRegList, 
                                                   List<PdeDevRegister> list ); 
                                                   
		protected int percentDone;
		private List<PdeDevRegister> capabilitiesList	= new List<PdeDevRegister>();
		/// <summary>
		/// -1 means "before the first register"; Current is valid only after MoveNext has returned
		/// true.
		/// </summary>
		private int capabilitiesListIndex				= -1;
		private ConfigHeaderType headerType			= ConfigHeaderType.Invalid;
        private PortType portType                       = PortType.PortInvalid;
        
        /// <summary>
        /// Default constructor to create a new PdeNonBritetorPciConfigRegisterWalker object and set the capabilityList index to
        /// 0.
        /// </summary>
		public PdeNonBritetorPciConfigRegisterWalker (  )
		{
            // The Device setter calls ResetWalk, which sets this back to -1.
            capabilitiesListIndex = 0;
		}
		
		/// <summary>
		/// Sets the PdeDeviceProxy object and determines and store the config header type to a local variable. 
		/// Builds the necessary PdeDevRegiseter list to walk through. Reset the walk to its initial state.
		/// </summary>
		public override PdeDeviceProxy Device
		{
			set
			{
				// Order matters here. headerType must be set before BuildConfigRegisters, because
				// capability lookups pass it. ResetWalk runs last so the walk starts before the
				// first register.
				base.Device = value;
				DetermineHeaderType ();
				BuildConfigRegisters ();
				ResetWalk ();
			}
		}
		
		/// <summary>
		/// Helper method to determine the ConfigHeader type wheter its a type 0 or Type 1 header
		/// Store the result locally.
		/// </summary>
		private void DetermineHeaderType ()
		{
            // Every family other than PciType0DeviceFamily is treated as a Type 1 header.
            if ( device.Key.DeviceFamily == PdeDeviceFamily.PciType0DeviceFamily )
				headerType = ConfigHeaderType.Type0;
			else 
				headerType = ConfigHeaderType.Type1;
		}
		
		/// <summary>
		/// Adds the PCI Express capability registers depending on the port type and the slot implemented bit.
		/// </summary>
		/// <param name="slotImplemented">slot implemented bit of the capability.</param>
		/// <param name="index">index of the first register to add.</param>
		/// <param name="capRegList">registers of the capability.</param>
		/// <param name="list">list the registers are added to.</param>
		/// <returns>index of the next register.</returns>
        private int AddPCIExpressCaps ( uint slotImplemented , int index, PdeDevRegister[] capRegList, List<PdeDevRegister> list )
        {
            // index must also advance past registers that are not added, so later positions still
            // line up with capRegList. A root event collector skips 4 entries here.
            list.Add ( capRegList [index++ ] );
            list.Add ( capRegList [index++ ] );
            switch ( portType )
            {
                case PortType.RootEventCollector : index += 4;
                                                   break;
                default                    :  list.Add ( capRegList [index++ ] );
                                              list.Add ( capRegList [index++ ] );
                                              switch ( slotImplemented )
                                              {
                                                case 1 : switch ( portType )
                                                         {
                                                             case PortType.RootPort :
                                                             case PortType.Downstream : list.Add ( capRegList [index++ ] );
                                                                                        list.Add ( capRegList [index++ ] );
                                                                                        break;
                                                         } // switch ( portType )
                                                         break;
                                                default : index += 2;
                                                          break;                                             
                                              } // switch ( slotImplemented )
                                              break;
            }// switch ( portType )
           
            return index;            
        }
        
        /// <summary>
        /// Builds the cap register list using the supplied cap register list.
        /// </summary>
        private void BuildVendorCapabilityList ( PdePciCapability2 capability, uint basePointer, uint controlValue, 
                                                 PdeDevRegister[] capRegList, List<PdeDevRegister> list )
        {
            list.Add ( capRegList [0] );
            // The length is in bits 23:16 of the header dword. For example, 0x0C gives 3
            // registers: the header plus clones named +04h and +08h. The loop starts at 1 because
            // entry 0 is the header itself.
            uint totalLengthOfVendorCap = ( controlValue & 0x00FF0000 ) >> 16;
            uint totalNoOfRegisters = totalLengthOfVendorCap/4;
            if ( totalLengthOfVendorCap%4 == 1  ) totalNoOfRegisters++;
            for ( int i = 1; i < (int)(totalNoOfRegisters); i++ )
            {
                PdeDevRegister reg = ( PdeDevRegister )capRegList [1].Clone ();
                int offset = i * 4;
                reg.Name = "Vendor Specific Capability Ptr + " + 
                            //set the name of this newly created register.
                            (offset.ToString("X")).PadLeft (2, '0' ) + "h";
                list.Add ( reg );   
            }
        }

        private void BuildVendorCapabilityList_Ext ( PdePciCapability2 capability, uint basePointer, uint controlValue, 
                                                 PdeDevRegister[] capRegList, List<PdeDevRegister> list )
        {
            list.Add ( capRegList [0] );
            list.Add ( capRegList [1] );
            // The length comes from bits 31:20 of the dword at basePointer + 4. For example, 0x010
            // gives 4 registers: entries 0 and 1 as given, plus clones named +08h and +0Ch.
            uint totalLengthOfVendorCap = ( controlValue & 0xFFF00000 ) >> 20;
            uint totalNoOfRegisters = totalLengthOfVendorCap/4;
            if ( totalLengthOfVendorCap%4 == 1 ) totalNoOfRegisters++;
            
            for ( int i = 2; i < (int)(totalNoOfRegisters); i++ )
            {
                PdeDevRegister reg = ( PdeDevRegister )capRegList [1].Clone ();
                int offset = i * 4;
                reg.Name = "Vendor Specific Capability Ptr + " + 
                            //set the name of this newly created register.
                            (offset.ToString("X")).PadLeft (2, '0' ) + "h";
                list.Add ( reg );   
            }
        }
        
        private void BuildCapabilityList_10 ( PdePciCapability2 capability, uint basePointer, uint controlValue, 
                                              PdeDevRegister[] capRegList, List<PdeDevRegister> list )
        {
            bool isSecondPcieCap = false;
            // Port type is bits 23:20 of the header dword and the slot implemented flag is bit 24.
            portType = (PortType)((controlValue & 0x00F00000 )>>20);
            uint slotImplemented = (controlValue & 0x1000000)>>24;
            int index=0;

            // index tracks the position in capRegList. Every skipped register still bumps it, so
            // following entries keep their place.
            list.Add ( capRegList [index++]);
            index = AddPCIExpressCaps (slotImplemented, index, capRegList, list);

            // Only root ports and root event collectors take the next two registers. Other port
            // types step over them.
            switch ( portType )
            {
                case PortType.RootPort :
                case PortType.RootEventCollector : list.Add ( capRegList [index++ ] );
                                                   list.Add ( capRegList [index++ ] );
                                                   break;
                default                          : index+=2;
                                                   break;
            } // switch ( portType )

            if ( portType != PortType.RootEventCollector)
            {
	            //Check if second pcie cap is required.
	            uint sLinkMxWidthSpeed = device.ReadCfgRegisterDirect ( basePointer + 0x00C );
	            sLinkMxWidthSpeed = sLinkMxWidthSpeed & 0x0000000F;
	            if ( sLinkMxWidthSpeed == (uint) 0x000000002 )
	            {
	                isSecondPcieCap = true;
	            }
            }
            // add the portion of the second pcie cap or increment the index if this portion is not required.
            if ( isSecondPcieCap )
            {
                // begin addition of the second pcie caps.
                AddPCIExpressCaps (slotImplemented, index, capRegList, list);
            } // if ( isSecondPcieCap )
        }
        
        private void BuildCapabilityList_05 ( PdePciCapability2 capability, uint basePointer, uint controlValue, 
                                              PdeDevRegister[] capRegList, List<PdeDevRegister> list )
        {
            bool is64BitEnabled = false;
            bool isModifyMsgData = false;
            // Bit 23 of the header dword selects the extra address register. Bit 24 adds two
            // trailing registers.
            if ( ( ( controlValue & 0x00800000 ) >> 23 ) == 1 ) 
            {
                is64BitEnabled = true;
            }
            else
            {
                is64BitEnabled = false;
            }
            
            if ( ( ( controlValue & 0x01000000 ) >> 24 ) == 1 )
            {
                isModifyMsgData = true;
            }
            else
            {
                isModifyMsgData = false;
            }
            
            int index = 0;

            // Layout is header, address, optional upper address (skipped but counted), data, then
            // the two optional registers.
            list.Add ( capRegList [index++ ] );
            list.Add ( capRegList [index++ ] );
            if ( is64BitEnabled )
            {
                list.Add ( capRegList [index++] );
            }
            else
            {
                index++;
            }
            list.Add ( capRegList [index++ ] );
            if ( isModifyMsgData )
            {
                list.Add ( capRegList [index++] );
                list.Add ( capRegList [index++] );
            }
        }
        
		private void BuildCapabilityListExt_01 ( PdePciCapability2 capability, uint basePointer, uint controlValue, 
		                                         PdeDevRegister[] capRegList, List<PdeDevRegister> list )
		{   
		    // portType is left over from the last PCI Express capability parsed by
		    // BuildCapabilityList_10. Standard capabilities are traversed before extended ones, so
		    // it is set before AER is built. The first 11 entries are always added. Entries from
		    // 11 on are added only for a root port or root event collector, and the loop stops at
		    // the first one otherwise.
		    for ( int i = 0; i < capRegList.GetLength (0); i++ )
		    {
		        // the last register includes the enhanced ack and enhanced nack forward progress registers which are available only on root port
		        // and root event collector.
		        if ( i < 11 )
		        {
		            list.Add ( capRegList [i] );
		        }
		        else
		        {
		            if ( portType != PortType.RootPort && portType != PortType.RootEventCollector ) break;
		            list.Add ( capRegList [i] );
		        }
		    }
		}
		
		private PdeDevRegister[] GetUpdatedCapabilities ( PdePciCapability2 capability, uint basePointer, 
                                                          uint controlValue, PdeDevRegister[] capRegList
		                                                )
		{
		    BuildCapabilityList capabiltyBuildingFunction ; 
		    List<PdeDevRegister> updatedRegList = new List<PdeDevRegister> ();
		    PdeDevRegister[] updatedCapRegList = new PdeDevRegister[0];
            // Only vendor-specific, PCI Express and MSI (standard) and AER and vendor-specific
            // (extended) are reshaped. Any other capability returns capRegList unchanged.
            switch ( capability.CapType )
            {
                case PciCapabilityType.Pci : 
                                            // currently handling vendor capability is the only requirement for us its 
                                            // overriding by 5,10 caps. But can be extended for all capabilities.	 
                                           switch ( (PdeUtilities.PdeCommons.PCI_EXPRESS_CAP_ID)capability.Id) 
                                           {
                                               case PdeUtilities.PdeCommons.PCI_EXPRESS_CAP_ID.CAP_ID_VENDOR_SPECIFIC :
                                                    capabiltyBuildingFunction = new BuildCapabilityList ( BuildVendorCapabilityList ) ;
                                                    capabiltyBuildingFunction ( capability, basePointer, 
                                                                                controlValue, capRegList, updatedRegList );
                                                    updatedCapRegList = updatedRegList.ToArray () ;
                                                    break; 
                                               case PdeUtilities.PdeCommons.PCI_EXPRESS_CAP_ID.CAP_ID_PCI_EXPRESS :
                                                    capabiltyBuildingFunction = new BuildCapabilityList ( BuildCapabilityList_10 ) ;
                                                    capabiltyBuildingFunction ( capability, basePointer, 
                                                                                controlValue, capRegList, updatedRegList );
                                                    updatedCapRegList = updatedRegList.ToArray () ;
                                                    break;
                                               case PdeUtilities.PdeCommons.PCI_EXPRESS_CAP_ID.CAP_ID_MSI :
                                                    capabiltyBuildingFunction = new BuildCapabilityList ( BuildCapabilityList_05 ) ;
                                                    capabiltyBuildingFunction ( capability, basePointer, 
                                                                                controlValue, capRegList, updatedRegList );
                                                    updatedCapRegList = updatedRegList.ToArray () ;
                                                    break;
                                               default : updatedCapRegList = capRegList;
                                                         break;
                                           } // switch ( (PdeUtilities.PdeCommons.PCI_EXPRESS_CAP_ID)capability.Id) 
                                           break;
                
                default:                     switch ( (PdeUtilities.PdeCommons.PCI_EXPRESS_EXT_CAP_ID)capability.Id) 
                                             {
                                                case PdeUtilities.PdeCommons.PCI_EXPRESS_EXT_CAP_ID.PCIE_CAP_ID_ADV_ERROR_REPORTING :
                                                    capabiltyBuildingFunction = new BuildCapabilityList ( BuildCapabilityListExt_01 ) ;
                                                    capabiltyBuildingFunction ( capability, basePointer, 
                                                                                 controlValue, capRegList, updatedRegList );
                                                    updatedCapRegList = updatedRegList.ToArray () ;
                                                    break ;

                                                case PdeUtilities.PdeCommons.PCI_EXPRESS_EXT_CAP_ID.PCIE_CAP_ID_VENDOR_SPECIFIC://11            
                                                    // The extended vendor capability keeps its length in
                                                    // the second dword. controlValue is therefore
                                                    // replaced by a fresh read at basePointer + 4 before
                                                    // building.
                                                    controlValue = device.ReadCfgRegisterDirect ( basePointer + 4 );
                                                    capabiltyBuildingFunction = new BuildCapabilityList ( BuildVendorCapabilityList_Ext ) ;
                                                    capabiltyBuildingFunction ( capability, basePointer, 
                                                                                 controlValue, capRegList, updatedRegList );
                                                    updatedCapRegList = updatedRegList.ToArray () ;
                                                    break;
                                                                          
                                              default : updatedCapRegList = capRegList;
                                                        break;
                                            }// switch ( (PdeUtilities.PdeCommons.PCI_EXPRESS_EXT_CAP_ID)capability.Id)
                                            break;
            } // switch ( capability.CapType )
            
            return updatedCapRegList;
		}
		
		/// <summary>
		/// Builds the base set of config registers followed by the capability registers.
		/// </summary>
		private void BuildConfigRegisters ()
		{
			// Reads offsets 0, 4, ... while offset < PciConfigHeaderLimit. For a limit of 64 that
			// is offsets 0 to 60, 16 registers.
			UInt32 regOffset	= 0xFFFFFFFC;
			PdeDevRegister pdeRegToAdd;
			//Adding config space.
			while ( ( regOffset + 4 ) < PdeUtilities.PdeCommons.PciConfigHeaderLimit )
			{
			    // manage the increment value from the beginning of this block.
			    // the start value 0xfffffffc wraps around to the offset value of 
			    // '0' for the first iteration.
				regOffset += 4; 
				pdeRegToAdd	= device.ReadCfgRegister ( regOffset );
                capabilitiesList.Add ( pdeRegToAdd ); 
			}
            
            /* Capabilities */
			// quick check to get capability pointer.
			UInt32	capStartPtr = device.ReadCfgRegisterDirect ( PdeUtilities.PdeCommons.PciCapabilitiesPointer ); 
			
            // A zero pointer means there is no standard capability list. The extended list is
            // still traversed from PciConfigSpaceLimit.
            if ( capStartPtr != 0 ) 
            {
                TraverseCapabilities ( false, capStartPtr );
            }
			
			// Standard capabilities must be traversed first because AER handling depends on the
			// port type they set.
			TraverseCapabilities ( true, PdeUtilities.PdeCommons.PciConfigSpaceLimit );
		}
		
		/// <summary>
		/// Helper method for Reading the capabilities.
		/// </summary>
		/// <param name="isExtendedPci">Read extended PCI-E Space</param>
		/// <param name="capStartPtr">Starting capability pointer. </param>
		private void TraverseCapabilities ( bool isExtendedPci, UInt32 capStartPtr )
		{
			UInt32 baseOffset			= 0;
			PdeDevRegister pdeRegToAdd	= null;
			// A failed first read leaves baseOffset 0, so the loop below never runs.
			try 
			{
				//Start with cap pointer. 
				pdeRegToAdd = device.ReadCfgRegister ( capStartPtr ); 
				baseOffset 	= capStartPtr;
                if ( isExtendedPci )
                {
                    // an empty or unreadable extended capability header means there are no extended capabilities.
                    if ( pdeRegToAdd.GetValue () == 0 || pdeRegToAdd.GetValue () == 0xFFFFFFFF )
                    {
                        baseOffset = 0 ; 
                        return;
                    }
                }
                
			}
			catch ( Exception )
			{
			    // for extended config read the exception indicates we reached the end.
				baseOffset = 0;
				//exception indicates we were out of range. Since we are just looking for available caps, Do nothing.
			}
            
            //Read while capability pointer exists. 
			while ( baseOffset > 0 )
			{
                PdePciCapability2 capability = null;
                
                // this works if there are silly cap ids... but has valid data.
                if ( pdeRegToAdd == null ) 
                {
                    baseOffset = 0;
                    return;
                }
                
                try {
                    capability = PdeCommonDataMgr.Mgr.PciCapabilitiesMgr2.GetCapability ( pdeRegToAdd, headerType ); 
                }
                catch ( PdePciCabalityException ) // do not catch all exceptions
                {
                    baseOffset = 0;
                    continue;
                }
                
                if ( pdeRegToAdd.AbsoluteAddress == capStartPtr && capability.Id == 0xFF ) 
				{
					// HACK FOR DISTINGUISHING CAPABILITIES OF DIFFERENT NON-TRANSPARENT PORTS  
					// 2181 HAS TWO PCI CONFIG HEADERS AND THERE NEED TO A WAY TO DISTINGUISH BETWEEN THE CAPABILITIES OF 
					// THEME THUS HAVE TO RELY ON THIS STRIKE OF LOGIC FOR CAPABILITIES WHOSE L0 PORT IS STILL PHYSICALLY MAPPED.
					// PLEASE NOTE ROGUE VALUE 0XFF
					baseOffset = 0;
					continue;
				} 
				
				PdeDevRegister[] capRegList = PdeCommonDataMgr.Mgr.GetCapabilityRegList 
				                                                        ( capability.Id, 
				                                                          isExtendedPci , 
                                                                          headerType
				                                                        );
				// this condition shoud not happen.
				// 20070101: This condition happended for non-transparent port. 
				if ( capRegList == null || capRegList.GetLength ( 0 ) == 0 ) 
				{
					baseOffset = 0;
					continue;
				}
				
				// The template clone supplies the register description. Value, address, port and
				// eeprom data are then overlaid from the register actually read.
				PdeDevRegister finalReg = ( PdeDevRegister )capRegList [0].Clone ();
				// adding All personalized data for this config space register.
				finalReg.SetValue ( pdeRegToAdd.GetValue () );
				finalReg.AbsoluteAddress = pdeRegToAdd.AbsoluteAddress;
				finalReg.DisableOnNonMgmtPort = pdeRegToAdd.DisableOnNonMgmtPort;
				finalReg.EepromAddress = pdeRegToAdd.EepromAddress;
				finalReg.Port = pdeRegToAdd.Port;
				finalReg.Index = pdeRegToAdd.Index;
				capabilitiesList.Add ( finalReg );
							
				UInt32 offset = 0;

				//iterate for remaining capabilities.

                // modify capabilitiy registers of variable size depending on the context.
                if ( capability.VariableSize ) 
                {
                    // The header dword is passed as controlValue, so the bit fields decoded by the
                    // builders come from it.
                    capRegList 
                        = GetUpdatedCapabilities ( capability, baseOffset, pdeRegToAdd.GetValue (), capRegList);
                }
                // Registers after the header are read at consecutive dwords, entry n at baseOffset
                // + 4n.
                for ( int index = 1 ; index < capRegList.GetLength ( 0 ) ; index ++ )
				{
					offset += 4;
					PdeDevRegister curReg	= ( PdeDevRegister )capRegList [index].Clone (); 
					PdeDevRegister readReg = device.ReadCfgRegister ( baseOffset + offset );
					curReg.SetValue ( readReg.GetValue () );
					curReg.AbsoluteAddress = readReg.AbsoluteAddress;
					curReg.DisableOnNonMgmtPort = readReg.DisableOnNonMgmtPort;
					curReg.EepromAddress = readReg.EepromAddress;
					curReg.Port = readReg.Port;
					curReg.Index = readReg.Index;
					capabilitiesList.Add ( curReg );
				}
				
				if ( capability.CapType == PciCapabilityType.Pci ) //Standard PCI
				{
					// A next pointer of 0 ends the loop. For extended capabilities, the end mask
					// also bounds the shifted offset.
					baseOffset = pdeRegToAdd.GetValue () & PdeUtilities.PdeCommons.PciConfigHeaderNextCapMask ; 
					baseOffset = baseOffset >> ( int ) PdeUtilities.PdeCommons.PciConfigHeaderNextShift; 
				}
				//Extended PCI
				else 
				{
					baseOffset = pdeRegToAdd.GetValue () & PdeUtilities.PdeCommons.PcieConfigNextCapMask;
					baseOffset = ( uint )( ( baseOffset >> ( int ) PdeUtilities.PdeCommons.PcieConfigNextCapShift ) 
					                & ( int )PdeUtilities.PdeCommons.PcieConfigNextCapEndMask );
			    }
				
				try
				{
					// A failed read of the next capability ends the traversal instead of
					// propagating.
					pdeRegToAdd = device.ReadCfgRegister ( baseOffset );
				}
				catch ( Exception )
				{
					baseOffset = 0;
					//exception indicates we were out of range. Since we are just looking for available caps, Do nothing.
				}
			} // while
		}
		
		/// <summary>
		/// Determines the header type if it has not been determined yet.
		/// </summary>
		public override void RefreshRegisters ()
		{
			// Registers are not re-read here; only a header type still Invalid is determined.
			if ( headerType == ConfigHeaderType.Invalid )
			{
				DetermineHeaderType ();
			}
		}
		
		public override bool MoveNext ()
		{
			capabilitiesListIndex++;
			// Past the end the index stays out of range, so Current must not be read after false.
			if ( capabilitiesListIndex >= capabilitiesList.Count ) return false;
			else return true;
		}
		
		public override void ResetWalk ()
		{
			percentDone = 0;
			capabilitiesListIndex = -1;
		}
		
		public override PdeDevRegister Current
		{
			get
			{
				return ( PdeDevRegister )capabilitiesList [capabilitiesListIndex];
			}
		}

		/// <summary>
		/// This is an example implementation for further programmers.
		/// </summary>
		public override int PercentDone
		{
			get
			{
				percentDone = ( int )( capabilitiesListIndex / PdeUtilities.PdeCommons.PciConfigHeaderLimit );
				return percentDone;
			}
		} 
		
	}
}
