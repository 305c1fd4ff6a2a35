/*
 * Marks information as either valid PDE information or invalid.
 */
using System;
using PdeManager;
using PdeUtilities;



namespace  PdeManager
{
    [Serializable ]
    public enum PdeInfoType
    {
        PdeInfo,
        PdeInfoInvalid
    }

}
