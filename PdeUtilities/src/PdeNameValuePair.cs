using System;

using System.Windows.Forms;
using System.IO;

namespace PdeUtilities
{
    /*******************************************************************************
     * 
     *                 Class: PdeNameValuePair
     * 
     ******************************************************************************/ 
   

    [Serializable()]
    public class PdeNameValuePair
    {

        /// <summary>
        /// Because the class is [Serializable], all three fields are serialized. Whatever is stored
        /// in Value or Pair must itself be serializable for the pair to serialize.
        /// </summary>
        private string name; //Name String

        private object objvalue; //Object Value
        private object nvpValue; //Name/Value Pair itself to carry any object


        /*
         * Default Constructor
         */
        public PdeNameValuePair()
        {
        }

        /*
         * Constructor with name, value parameters.
         */
        public PdeNameValuePair(string name, object value)
        {
            // Pair is left null here, and the parameterless constructor leaves every field null.
            this.name = name;
            this.objvalue = value;
        }



        /*
         * This function provide access to the elements which have been defined
         * as "Name" in the XML File
         */
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        /*
         * This function provide access to the elements which have been defined
         * as "Attributes" in the XML File
         */
        public object Value
        {
            get
            {
                return this.objvalue;
            }

            set
            {
                this.objvalue = value;
            }
        }


        /*
         * This function provide access to the elements which have been defined
         * as "Pair" in the XML File
         */
        public object Pair
        {
            get
            {
                // Independent of Name and Value; setting one never changes the others.
                return this.nvpValue;
            }

            set
            {
                this.nvpValue = value;
            }

        }

    };
}
