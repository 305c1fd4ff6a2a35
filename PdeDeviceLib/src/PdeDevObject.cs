using System;

using PdeDeviceLib;
using PdeUtilities;

namespace PdeDeviceLib
{
    /// <summary>
    /// A PDE Device Object.  base class for all objects within a PDE device.
    /// objects include ports, device wrappers (remote, registry or file), 
    /// registers and regfields.
    /// </summary>		
    [Serializable()]
    public class PdeDevObject : ICloneable
    {
        ///<summary>
        /// Object name
        ///</summary>		
        protected string ObjName;

        ///<summary>
        /// Object description.
        ///</summary>
        protected string ObjDesc;

        ///<summary>
        /// Object idenifier for system to use.
        ///</summary>
        protected int ObjId;

        ///<summary>
        /// Device object type. 
        ///</summary>
        protected PdeDevObjectType DeviceObjectType;

        /// <summary>
        /// The class is serialized by field, so renaming or retyping fields breaks reading existing
        /// image files. Only constructors set this field, Hidden exposes it read-only, and Hide is
        /// left to subclasses.
        /// </summary>
        protected bool hidden;

        /// <summary>
        /// Constructs a new PdeDevObject object.
        /// </summary>
        /// <param name="DevName">The name(string) assigned to this object.</param>
        /// <param name="DevIdentifier">The identifier assigned to this object.</param>
        public PdeDevObject(string DevName, int DevIdentifier)
        {
            ObjName = DevName;
            ObjId = DevIdentifier;
            // Invalid marks an object whose type has not been assigned; subclasses set DevType
            // after construction.
            DeviceObjectType = PdeDevObjectType.Invalid;
            hidden = false;
        }

        /// <summary>
        /// Construct a new PdeDevObject clone.  
        /// </summary>
        /// <param name="devObj">The PdeDevObject to clone.</param>
        public PdeDevObject(PdeDevObject devObj)
        {
            // Substring(0, Length) yields the whole name. A null devObj or Name throws here.
            ObjName = devObj.Name.Substring(0, devObj.Name.Length);
            ObjId = devObj.Id;
            // The copy constructor does not carry over the source type, unlike Clone, which keeps
            // it.
            DeviceObjectType = PdeDevObjectType.Invalid;
            hidden = devObj.Hidden;
        }

        /// <summary>
        /// Get the name of this object.
        /// </summary>
        /// <returns>The name(string) assigned to this object.</returns>
        public string Name
        {
            get
            {
                return ObjName;
            }

            set
            {
                ObjName = value;
            }
        }

        /// <summary>
        /// Get the identifier (numerical id) of this object.
        /// </summary>
        /// <returns>The numercial identifier assigned to this object.</returns>
        public int Id
        {
            get
            {
                return ObjId;
            }
        }

        public PdeDevObjectType DevType
        {
            get
            {
                return DeviceObjectType;
            }

            set
            {
                DeviceObjectType = value;
            }
        }

        public bool Hidden
        {
            get
            {
                return hidden;
            }
        }

        /// <summary>
        /// Virtual base class function - returns the value of the object.
        /// </summary>
        /// <returns>The value as 32-bit unsigned.</returns>
        public virtual uint GetValue()
        {
            // Objects that hold a value override GetValue and SetValue; on the base class both
            // always throw.
            throw new Exception("Base Class PdeDevObject Does not support GetValue()");
        }

        public virtual void SetValue(uint Val)
        {
            throw new Exception("Base Class PdeDevObject Does not support GetValue()");
        }

        /// <summary>
        /// Virtual base class function - returns a non-specific object for this instance.
        /// </summary>
        /// <returns>An object for this instanace.</returns>
        public virtual object GetAddress()
        {
            throw new Exception("Base Class PdeDevObject Does not support GetAddress()");
        }

        /// <summary>
        /// Virtual base class function - returns the address range of the object.
        /// </summary>
        /// <returns>The address range of the object.</returns>
        public virtual PdeAddressRange GetAddressRange()
        {
            throw new Exception("Base Class PdeDevObject Does not support GetWidth()");
        }

        public virtual void Hide()
        {
            throw new Exception("Base Class PdeDevObject Does not support Hide()");
        }

        /// <summary>
        /// The base has no nested objects, so its depth description equals the flat one.
        /// </summary>
        public virtual string GetObjectDescCoverDepth()
        {
            return GetObjectDescCoverFlat();
        }


        public virtual string GetObjectDescCoverFlat()
        {
            // Name "R0" with Id 5 gives "Class = PdeDeviceLib.PdeDevObject<tab>Name = R0<tab>Id =
            // 5|".
            return String.Format("Class = {0}\tName = {1}\tId = {2}|", this.GetType().ToString(),
                                  Name, Id);
        }

        public virtual object Clone()
        {
            // Shallow copy: reference-type fields in subclasses are shared between the clone and
            // the source.
            object o = this.MemberwiseClone();
            return o;
        }
    }
}
