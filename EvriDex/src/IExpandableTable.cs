using System;

namespace EvriDex
{
    /// <summary>
    /// A table, or a row of one, whose rows open into child rows (the bit fields of a
    /// register, the ports of a device).
    /// </summary>
    public interface IExpandableTable
    {
        /// <summary>
        /// Shows the current values again.
        /// </summary>
        void RefreshTable();

        /// <summary>
        /// Adds the child rows under the row; caller is the grid holding it.
        /// </summary>
        void ExpandTable(object caller, int Column, int Row);

        /// <summary>
        /// Removes the child rows under the row; caller is the grid holding it.
        /// </summary>
        void CollapseTable(object caller, int Column, int Row);
    }
}
