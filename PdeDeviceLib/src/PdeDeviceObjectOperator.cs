using System;

namespace PdeDeviceLib
{
#region PdeDeviceObjectsOperator
	/// <summary>
	/// This abstract class will be inherited by classes who have to Set or Get the values
	/// from each of the device object module ..
	/// </summary>
	[Serializable]
	abstract class PdeDeviceObjectOperator
	{
        /// <summary>
		/// Constructor to set the owner and the registerobject 
		/// </summary>
		public PdeDeviceObjectOperator(object o) { Owner = o; }

		/// <summary>
		/// Gets or sets the register object registered to this class 
		/// </summary>
		public PdeDevObject RegisterDeviceObject
		{
			// Returns null until the setter is called, because the constructor only takes the
			// owner.
			get { return DevObject; }
			// Accepts null or a replacement without checks, and reads return whatever was set
			// last.
			set { this.DevObject = value; }
		}		

		/// <summary>
		/// This message will be sent by DeviceObject right after the preInitialize Message has been sent ..
		/// </summary>
		public abstract void ApplyOperation();

		/// <summary>
		/// Stores the object which sends the message.
		/// </summary>
		object Owner;
		
		/// <summary>
		/// The object on which the data structure will perform operations which have dependencies on
		/// each others properties ..
		/// </summary>
		PdeDevObject DevObject;

	}
	#endregion PdeDeviceObjectsOperator
}
