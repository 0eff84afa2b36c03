// Stand-in for the commercial C1FlexGrid grid, which no registry here serves: a Windows Forms
// DataGridView with only the members that GridInput and Ft_CreditBill call.
using System;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class C1FlexGrid : DataGridView
    {
        private readonly RowCollection rows = new RowCollection();

        /// <summary>The grid's rows, as C1FlexGrid counts them: the column header is the one fixed row.</summary>
        public new RowCollection Rows
        {
            get { return rows; }
        }

        /// <summary>The cell at a row counted with the fixed row; an empty cell is null.</summary>
        public object this[int row, string colName]
        {
            get
            {
                object value = base.Rows[row - rows.Fixed].Cells[colName].Value;
                return value == null || value is DBNull || value.ToString() == "" ? null : value;
            }
            set { base.Rows[row - rows.Fixed].Cells[colName].Value = value; }
        }
    }

    public class RowCollection
    {
        public int Fixed
        {
            get { return 1; }
        }
    }
}
