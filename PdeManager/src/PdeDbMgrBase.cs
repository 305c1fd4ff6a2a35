using System;

namespace PdeManager
{
    /// <summary>
    /// Base of the managers that load their objects from a database file
    /// and report their progress through the status events.
    /// </summary>
    public abstract class PdeDbMgrBase
    {
        public delegate void StatusPercenUpdate(Int32 percent);
        public delegate void StatusMessageUpdate(string state, string msg);
        public delegate void StatusProvessingFininshed();

        /// <summary>
        /// Raised only when a handler is attached. PdeDeviceManager runs Load inside its
        /// constructor, so no subscriber can receive the events of that first load.
        /// </summary>
        public event StatusPercenUpdate MessagePercentChanged;
        public event StatusMessageUpdate MessageStatusChanged;
        public event StatusProvessingFininshed MessageProcessingFinished;

        private string dataBaseFileName;

        // The subclasses call Load() themselves once their fields are set.
        protected PdeDbMgrBase(string dbFileOrList)
        {
            dataBaseFileName = dbFileOrList;
        }

        public string DataBaseFileName
        {
            get { return dataBaseFileName; }
            set { dataBaseFileName = value; }
        }

        public abstract void Load();

        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void Store()
        {
        }

        public abstract object GetObjectByKey(string key);

        protected void OnPercentChanged(Int32 percent)
        {
            if (MessagePercentChanged != null)
                MessagePercentChanged(percent);
        }

        /// <summary>
        /// Also callable from elsewhere in this assembly, not only from subclasses.
        /// </summary>
        protected internal void OnStatusChanged(string state, string msg)
        {
            if (MessageStatusChanged != null)
                MessageStatusChanged(state, msg);
        }

        protected void OnProcessingFinished()
        {
            if (MessageProcessingFinished != null)
                MessageProcessingFinished();
        }
    }
}
