using System;
using PdeUtilities;

using System.Collections.Generic;

/*
 * Important: Eeprom register walker doesn't stores everything and doesn't have any lookup table. Please keep a
 *            note of it.
 */
namespace PdeDeviceLib
{
	/// <summary>
	/// Summary description for PdeEepromRegisterWalker.
	/// </summary>
	public class PdeEepromRegisterWalker:PdeDevRegiseterWalker
	{
		/// <summary>
		/// Current EEPROM address of the walk. It steps by one from one below the first address up
		/// to lastEepromAddress inclusive.
		/// </summary>
		private int eepromAddress;
        private bool walkOver;
        private int baseEepromAddress;
        private int lastEepromAddress;
        
        protected int percentDone;
		
		public PdeEepromRegisterWalker () : base ()
		{
            baseEepromAddress = 0 ;
            lastEepromAddress = 0 ;
		}
		
        public PdeEepromRegisterWalker ( PdeDeviceProxy devProxy ) : base ( devProxy )
		{
		}
		
		public override void RefreshRegisters ()
		{
            //read all the registers before starting the walk.
            // actually these operations should be done by the device.
            uint readMaxCount = 8; // make this configurable. but literal.
            uint startAddress = 0;
            // Reads addresses 0 to CheckSumAddress-1 in 8 equal blocks plus a remainder. Example:
            // CheckSumAddress 100 gives 8 reads of 12 words, then 4 words starting at 96.
            uint blockDividend = (uint)device.AddressMap.CheckSumAddress / readMaxCount;
            uint blockRemained = (uint)device.AddressMap.CheckSumAddress % readMaxCount;
            
            for ( uint counter = 0 ; counter < readMaxCount ; counter ++ )
			{
			    device.BlockReadEepromRegisters ( startAddress, blockDividend ) ;
				// Blocks are contiguous, so the remainder starts right after the last full block.
				startAddress += blockDividend;
			}
						
			// read remained registers (none when the size is a multiple of readMaxCount:
			// an empty block read fails).
			if ( blockRemained > 0 )
			{
			    device.BlockReadEepromRegisters ( startAddress, blockRemained );
			}
			
		}
		
		public override bool MoveNext ()
		{
            bool retVal = false;
			eepromAddress++;
			// lastEepromAddress is the last address visited, so the bound is inclusive.
			if ( eepromAddress <=lastEepromAddress )            
            {
              retVal = true;
            }
            else
            {
                walkOver = true;
                eepromAddress = 0;
            }
            
            return retVal;
		}
		
		public override void ResetWalk ()
		{
		    if ( portMask == -1 )
		    {
		        // whole eeprom.
                eepromAddress = -1;
                // The checksum word itself is outside the walk.
                lastEepromAddress = (int)device.AddressMap.CheckSumAddress - 1 ;
            }
            else
            {
                // get the pointer to the port data structure
                SortedDictionary<int, PdeDevPort>.ValueCollection.Enumerator enumerator = device.Ports.GetEnumerator () ;
                while ( enumerator.MoveNext () && enumerator.Current.Number != portMask );
                
                // get the first eeprom port.
                PdeDevRegister register = device.Device.GetRegister ( enumerator.Current.PortMemMapBase );
                // One below the port's first EEPROM address, so the first MoveNext lands on it.
                eepromAddress = (int)register.EepromAddress - 1;
                
                // get the last eeprom port.
                uint registerOffset = (uint)( enumerator.Current.PortMemMapBase + enumerator.Current.PortAddressHigh );
                register = device.Device.GetRegister ( registerOffset );
                lastEepromAddress = (int)register.EepromAddress;
                // Steps back one 4-byte register at a time until a register with an EEPROM address
                // other than -1 is found. That register is the port's last EEPROM entry.
                while ( lastEepromAddress == -1 )
                {
                    registerOffset -= 4;
                    register = device.Device.GetRegister ( registerOffset );
                    lastEepromAddress = (int)register.EepromAddress;
                }
            }
            
            percentDone = 0;
            // Keeps the starting point so PercentDone can count registers done from it.
            baseEepromAddress = eepromAddress;
            walkOver = false;
		}
		
		public override PdeDevRegister Current
		{
			get
			{
			    // this condition can get reached when some confirming agent can call MoveNext() without checking the return value
			    // this should never reached because whenever it is true, developer is accessing the eeprom address out of range.
			    PdeDevRegister retVal = null;
			    if ( !walkOver ) retVal = device.Device.GetRegisterAtEepromAddress  ( (uint)eepromAddress );
			    return retVal;
			}
		}
		
        public override PdeDevRegister CurrentRemote
		{
			get
			{
                // this condition can get reached when some confirming agent can call MoveNext() without checking the return value
			    // this should never reached because whenever it is true, developer is accessing the eeprom address out of range.
			    PdeDevRegister retVal = null;
			    if ( !walkOver )
			    {
                  // one extra read for absolute address is being done as we need register index to use existing framework.
                  PdeDevRegister eepromRegister = ( PdeDevRegister )device.Device.GetRegisterAtEepromAddress  ( (uint)eepromAddress );
                  if ( eepromRegister != null )
                  {
                    // The remote read takes the register index, not the EEPROM address.
                    int count = (int)eepromRegister.Index;
                    retVal = device.ReadEeprom ( count );
                  }
                }
                return retVal;
			}
		} // current remote
				
		/// <summary>
		/// This is an example implementation for further application programmers
		/// </summary>
		public override int PercentDone
		{
			get 
			{
                // Progress is counted, not computed. Each read that falls on a multiple of
                // fractionIncrement adds one, up to 100. Example: base -1, last 999 gives a step
                // of 9.
                int numberOfRegsDone = eepromAddress - ( baseEepromAddress + 1 );
                int fractionIncrement = ( ( lastEepromAddress - ( baseEepromAddress + 1 ) ) / 100 ) ;
                // Fewer than 100 addresses give a step of 0. Forcing it to 1 avoids a modulo by
                // zero, and every read then adds one percent.
                if ( fractionIncrement <= 0 ) fractionIncrement = 1;
                // the collateral issue with 100 is that n % 100 can continue for n units.
                if ( ( (numberOfRegsDone % fractionIncrement ) == 0 ) && ( percentDone < 100 ) ) // atleast at 100 it should stay.
                {
                   	percentDone++;
                }
                return percentDone;
			}
		}
	}
}
