/*
 * Minimal collection contract: objects are added, then fetched back by a key object.
 */
using System;

namespace PdeDeviceLib {
    public interface IPdeObjectCollection {
        void AddObject(Object o);
        Object GetOject(Object key);
    }
}
