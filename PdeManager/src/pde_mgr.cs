/*
 * Loads and serves stored manager data. PdeInfoMgr keeps one process-wide instance, rebuilt by
 * Create from a BinaryFormatter file, and maps each info type to its object. PdePortConfigMgr
 * reads a dictionary of port configuration arrays when constructed and answers lookups by string
 * key. PdeDraco2DocObj turns a register's absolute address into a relative documentation path.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using PdeUtilities;
using PdeDeviceLib;

namespace PdeManager
{
    //---------------------------------------------------//
    // Device Info Manager
    //
	[Serializable]
	public class PdeInfoMgr:IPdeObjectCollection	{
		/// <summary>
		/// Starts as null, so Mgr returns null until a Create call succeeds.
		/// </summary>
		private static PdeInfoMgr infoManager;

		/* Indicate the Information Types and corresponding
		 * objects in the manager.
		 */
		private Dictionary<PdeInfoType,Object> infoObjectMap;


		/// <summary>
		/// path and dbFile are joined as plain strings, so path must end with its own separator. If
		/// the file cannot be opened, a message is printed and the previous instance is kept.
		/// </summary>
		public static void Create(string path,string dbFile) {
        	FileStream fs=null;
	        BinaryFormatter bf=null;
    	    try
        	{
            	fs = new FileStream(path+dbFile, FileMode.Open);
            	bf = new BinaryFormatter();
        	}
        	catch (Exception e)
        	{

            	Console.WriteLine("The Properties file could not be opened.");
            	Console.WriteLine(e.Message);
            	return;
        	}
        	// Deserialization replaces the whole manager, including its map. A stream holding
        	// another type makes the cast throw.
        	infoManager=(PdeInfoMgr)bf.Deserialize(fs);
        	fs.Close();
        }

		public static PdeInfoMgr Mgr {
			get {
				return infoManager;
			}
		}

		public PdeInfoMgr() {
			infoObjectMap=new Dictionary<PdeInfoType,Object>();
		}


		/*
		 * Implement the IPdeObjectCollection interface
		 */
		public void AddObject(Object o) {
			// Objects that are not PdeInfoBase throw here. The map is keyed by InfoType, so adding
			// a second object of the same type replaces the first.
			PdeInfoBase obj=(PdeInfoBase)o;
			infoObjectMap[obj.InfoType]=o;
		}

		/// <summary>
		/// Returns null when no object of that info type was added.
		/// </summary>
		public Object GetOject(Object key) {
			PdeInfoType infoType=(PdeInfoType)key;
			PdeInfoBase result=null;
			if (infoObjectMap.ContainsKey(infoType)) {
				result=(PdeInfoBase)infoObjectMap[infoType];
			}
			return result;
		}

		public PdeInfo ApplicationInfo {
			get {
				// Indexes the map directly, so this throws KeyNotFoundException if no PdeInfo
				// object was added.
				return (PdeInfo)infoObjectMap[PdeInfoType.PdeInfo];
			}
		}
	}


	//---------------------------------------------------//
	// Application Settings
	//
	[System.Configuration.SettingsProvider(typeof(PdeRegistrySettingProvider))]
	public class PdeSettings : System.Configuration.ApplicationSettingsBase
	{
		[System.Configuration.ApplicationScopedSetting()]
		[System.Configuration.DefaultSettingValue("")]
		public string PdePath {
			get {
				return (string)this["PdePath"];
			}
			set {
				this["PdePath"] = value;
			}
		}
	}


	/*---------------------------------------------------*/
	/* PCI Port Configuration Manager
	 */
	public class PdePortConfigMgr:PdeDbMgrBase
	{
		private  Dictionary<string,PdePortConfigObj[]> PortConfigMap=new Dictionary<string,PdePortConfigObj[]>();
		// The constructor
		public PdePortConfigMgr(string setupFile):base(setupFile)
		{
			// If the file cannot be opened, the map stays empty, every lookup yields an empty
			// array, and StatusMessage keeps the loading text.
			Load();
		}

		public override void Load()
		{
			PdeMgrFactory.StatusMessage="loading device info...";

			FileStream fs=null;
			BinaryFormatter bf=null;

			try
			{
				fs = new FileStream(DataBaseFileName, FileMode.Open);
				bf = new BinaryFormatter();
			}
			catch (Exception e)
			{

				Console.WriteLine("The doc setup file could not be opened.");
				Console.WriteLine(e.Message);
				return;
			}

			PortConfigMap=(Dictionary<string,PdePortConfigObj[]>)bf.Deserialize(fs);
			fs.Close();
			PdeMgrFactory.StatusMessage="[Done.]\n";
		}

		public override Object GetObjectByKey(string Key)
		{
			if (PortConfigMap.ContainsKey(Key))
			{
			    return (PdePortConfigObj[])PortConfigMap[Key];
			}
			// Unknown keys get an empty array instead of null, so callers can iterate without a
			// check.
			return new PdePortConfigObj[0];
		}
	}

	/*---------------------------------------------------------*/
	// New implementation for Draco 2
	
	[Serializable]
	public class PdeDraco2DocObj:PdeVegaDocObj {
	  
      List<string> dmaList;
      
      public List<string> DMAList {
        set{dmaList=value;}
        get{return dmaList;}
      }
      
      /* Construct the URL for specified register.
	   */
	  public string ConstructURL(UInt32 absoluteAddr) {
         string url=null;
         
         // Example: 0x3A108 gives offset 0x108 and file name "108.htm", and bits 12 to 19 give
         // 0x3A, which is cast to Modes to pick the directory.
         UInt32 offset=absoluteAddr&0xFFF;
	     string docFileOffset=offset.ToString("X");
         string docFileName=docFileOffset+".htm";	
         
         UInt32 tmpAddr=0;        
         tmpAddr=absoluteAddr&0xFF000;
         tmpAddr>>=12;
         string modeStr=((Modes)tmpAddr).ToString();
        
         switch ((Modes)tmpAddr) {
             case Modes.CygNTVirtual1:
             case Modes.CygNTVirtual:
                 // The lists hold entries of the form "Register> " plus the hex offset. An offset
                 // that is not listed falls back to the TMode directory.
                 if(!ntVirtualList.Contains("Register> "+docFileOffset)) {
                     url=(Modes.TMode).ToString();
                 }
                 else {
                    // url is still null here, and C# concatenation treats null as empty, so the
                    // result is just "NTVirtual".
                    url+="NTVirtual";
                 }
                 break;
             case Modes.CygNTLink1:
             case Modes.CygNTLink:
                 if(!ntLinkList.Contains("Register> "+docFileOffset)) {
                     url=(Modes.TMode).ToString();
                 }
                 else {
                    url+="NTLink";
                 }
                 break;
             // Draco2-specific
             case Modes.DMA0:
             case Modes.DMA1:
             case Modes.DMA2:
             case Modes.DMA3:
                 if(!dmaList.Contains("Register> "+docFileOffset)) {
                     url=(Modes.TMode).ToString();
                 }
                 else {
                    url+=modeStr;
                 }
                 break;
             case Modes.NTP2P:
             default:
                 // Unmatched modes, NTP2P included, resolve to TMode, e.g. TMode, SLASH, then
                 // "108.htm".
                 url=(Modes.TMode).ToString();
                  break;
         }
         url+=PdeCommons.SLASH;
         url+=docFileName;

         return url;
        }

        
	}
}
