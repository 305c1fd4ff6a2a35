/*
 * PdeProperties describes a control by its name, class name, namespace and assembly, with a
 * string-keyed map of property settings. PdeLaneStatusProperties holds a register address and a
 * list of bit-range strings. Both are serializable and can print themselves to the console with
 * Dump.
 */
using System;
using System.Collections.Generic;

namespace PdeManager
{
    [Serializable]
    public class PdeProperties
    {
        private String ControlName;
        private String ControlClassName;
        private String ControlNameSpace;
        private String ControlAssembly;
        /// <summary>
        /// Created once in the constructor and never replaced; PropertyMap hands out this live
        /// dictionary, so callers can change it directly.
        /// </summary>
        private Dictionary<string, object> PropertySettingMap;


        public String Name
        {
            set { ControlName = value; }
            get { return ControlName; }
        }
        public String ClassName
        {
            set { ControlClassName = value; }
            get { return ControlClassName; }
        }
        public String NameSpace
        {
            set { ControlNameSpace = value; }
            get { return ControlNameSpace; }
        }
        public String Assembly
        {
            set { ControlAssembly = value; }
            get { return ControlAssembly; }
        }
        public Dictionary<string, object> PropertyMap
        {
            get { return PropertySettingMap; }
        }

        public PdeProperties()
        {
            PropertySettingMap = new Dictionary<string, object>();
        }

        public void AssociateSetting(string Prop, object Setting)
        {
            // The indexer adds a new key or overwrites the existing setting.
            PropertySettingMap[Prop] = Setting;
        }

        public object GetSetting(string Key)
        {

            // A missing key throws KeyNotFoundException, so callers that aren't sure should check
            // HasSetting first.
            return PropertySettingMap[Key];

        }

        public bool HasSetting(string Key)
        {
            return PropertySettingMap.ContainsKey(Key);
        }

        public void Dump()
        {
            System.Console.WriteLine("----------------------------------------------------------------------");
            // Null name fields print as empty text, because string concatenation treats null as
            // empty.
            System.Console.WriteLine("[Name] :\t" + ControlName +
                            "\n[Class] :\t" + ClassName +
                            "\n[NameSpace] :\t" + ControlNameSpace +
                            "\n[Assembly] :\t" + ControlAssembly);

            System.Console.WriteLine("[Properties] :");

            Dictionary<string, object>.KeyCollection keys = PropertySettingMap.Keys;
            int count = 1;
            // Entries are numbered from 1 in the dictionary's enumeration order.
            foreach (String key in keys)
            {
                // A null setting value makes ToString throw NullReferenceException here.
                System.Console.WriteLine("{0}.\t[Key] : {1},\t[Value] : {2}",
                                        count++, key,
                                        PropertySettingMap[key].ToString()
                                        );
            }

            System.Console.WriteLine("----------------------------------------------------------------------");
        }
    }

    [Serializable]
    public class PdeLaneStatusProperties
    {
        private int registerAddress;
        /// <summary>
        /// Starts as an empty array, so Dump prints an empty list before BitRange is ever set.
        /// </summary>
        private String[] bitRange=new String[0];
        
        #region public
        public int RegisterAddress
        {
            get { return registerAddress; }
            set { registerAddress = value; }
        }

        public String[] BitRange
        {
            get { return bitRange; }
            set { bitRange = value; }
        }

        public void Dump()
        {
            System.Console.WriteLine("----------------------------------------------------------------------");
            System.Console.WriteLine("Lane Status Info:");
            // The address prints in decimal, because int concatenation uses its default ToString.
            System.Console.WriteLine("Lane Status Register Address: " + registerAddress);
            System.Console.WriteLine("Bit Range : ");
            System.Console.Write("\t[");
            for (int i = 0; i < bitRange.Length; i++)
            {
                System.Console.Write("  " + bitRange[i] + "  ");
            }
            System.Console.Write("]\n");
            System.Console.WriteLine("----------------------------------------------------------------------");
        }

        #endregion public
    }
}
