/*
 * Orders DataGridView rows by the text of one column's cells, passing each pair to StrCmpLogicalW
 * so a row sort can use it as an IComparer.
 */
namespace PELRIMEX.Compare
{
    using PELRIMEX.API;
    using System;
    using System.Collections;
    using System.Windows.Forms;

    public sealed class DataGridViewAscendingRowStringComparer : IComparer
    {
        /// <summary>
        /// Static, so all instances share it: constructing another comparer changes the column
        /// every existing one compares.
        /// </summary>
        private static int ColumnIndex;

        public DataGridViewAscendingRowStringComparer(int columnIndex)
        {
            ColumnIndex = columnIndex;
        }
        public int Compare(object x, object y)
        {
            return PELRIMEX.API.Compare.StrCmpLogicalW(Convert.ToString(((DataGridViewRow)x).Cells[ColumnIndex].Value),
                               Convert.ToString(((DataGridViewRow)y).Cells[ColumnIndex].Value));
        }
    }
}
