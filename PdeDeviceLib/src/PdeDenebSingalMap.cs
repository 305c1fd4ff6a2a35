/*
 * Builds a serializable tree of lookups: module number to module object, port number to port
 * object, port key to probe-select object, and probe-select value to an array of strings. Each
 * module also keeps a list of State records. Entries are added top-down through the AddToMap
 * methods, and Dictionary.Add throws ArgumentException on a duplicate key, so each key can be
 * added only once per map.
 */
using System;
using System.Collections.Generic;

namespace PdeDeviceLib
{
	/// <summary>
	/// Every type in the tree carries [Serializable], so the whole map can go through binary
	/// serialization; a member type without it would make serialization fail.
	/// </summary>
	[Serializable]
	
	public class PdeDenebSingalMap
	{
		private Dictionary <int, DenebModuleObj> moduleMap = null; // key is Module Number.
                        
		public PdeDenebSingalMap () 
		{
			moduleMap = new Dictionary <int, DenebModuleObj> ();						
		}
		
		public void AddToMap ( int modNum, DenebModuleObj obj )
		{
			moduleMap.Add ( modNum, obj );		
		}
	}
    
    [Serializable]
    public class DenebModuleObj
    {
        private Dictionary <int, DenebPortObject> portMap = null;
        /// <summary>
        /// States keep insertion order and may repeat, unlike the keyed maps.
        /// </summary>
        private List < State > statesList = null;
        
        public DenebModuleObj ()
        {
            portMap = new Dictionary <int, DenebPortObject> ();
            statesList = new List <State> ();
        }
        
        /// <summary>
        /// The ContainsKey test avoids the KeyNotFoundException the indexer would raise, so an
        /// unknown portNum yields null and callers must check the result.
        /// </summary>
        public DenebPortObject GetPortObj ( int portNum )
        {
            if ( portMap.ContainsKey ( portNum ) ) 
                return portMap [portNum];
            
            return null;
        }
        
        public void AddToMap ( int port, DenebPortObject obj )
        {
            portMap.Add ( port, obj );
        }
        
        public void AddState ( State obj )
        {
            statesList.Add ( obj );
        }
    }

    [Serializable]
    public class DenebPortObject
    {
        private Dictionary <int, DenebProbeSelectObj> probeSelectMap = null;
        
        public DenebPortObject ()
        {
            probeSelectMap = new Dictionary <int, DenebProbeSelectObj> ();
        }
        
        public void AddToMap ( int port, DenebProbeSelectObj obj )
        {
            probeSelectMap.Add ( port, obj );
        }
    }

    [Serializable]
    public class DenebProbeSelectObj
    {
      private Dictionary <int, string []> probeSignalsMap = null;
      
      public DenebProbeSelectObj ()
      {
            probeSignalsMap = new Dictionary <int, string []> ();
      }
      
      /// <summary>
      /// The array reference is stored as passed, so later changes the caller makes to its elements
      /// show up in the map.
      /// </summary>
      public void AddToMap ( int probeSelVal, string [] data )
      {
            probeSignalsMap.Add ( probeSelVal, data );
      }
    }

    /// <summary>
    /// Plain settable record with no validation; any field may be left null or zero.
    /// </summary>
    [Serializable]
    public class State
    {
        private int prbSelect;
        private int prbSelectValue;
        private string bitField;
        private string stateRegister;
        private string stateEncoding;
        private string stateName;
        
        public int ProbeSelect { get { return prbSelect; } 
                                 set { prbSelect = value; } } 
        public int ProbeSelectValue { get { return prbSelectValue; } 
                                      set { prbSelectValue = value; } } 
        public string BitField { get { return bitField; } 
                                 set { bitField = value; } }       
        public string StateRegister { get { return stateRegister; } 
                                      set { stateRegister = value; } } 
        public string StateEncoding { get { return stateEncoding; } 
                                      set { stateEncoding = value; } } 
        public string StateName { get { return stateName; } 
                                  set { stateName = value; } } 
    }

}
