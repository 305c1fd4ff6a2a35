/*
 * Defines two DataGridView button columns that differ only in the cell template the grid clones
 * for each row's cell; both are 22 pixels wide.
 */
using System.Windows.Forms;

namespace EvriDex
{
    public class DataGridViewImageButtonUpColumn : DataGridViewButtonColumn
    {
        public DataGridViewImageButtonUpColumn()
        {
            this.CellTemplate = new DataGridViewImageButtonUpCell();
            this.Width = 22;
            // Turning off resizing keeps that width fixed.
            this.Resizable = DataGridViewTriState.False;
        }
    }
    public class DataGridViewImageButtonDownColumn : DataGridViewButtonColumn
    {
        public DataGridViewImageButtonDownColumn()
        {
            this.CellTemplate = new DataGridViewImageButtonDownCell();
            this.Width = 22;
            this.Resizable = DataGridViewTriState.False;
        }
    }
}
