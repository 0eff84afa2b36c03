using System.Data;
using System.Linq;
using System.Windows.Forms;
using Stubs;
using ZENLEREX.Win.Common;

namespace ZENLEREX.Client.Ft
{
    /// <summary>
    /// 引用合同：列出合同明细，确定后返回选中的行
    /// </summary>
    public class Ft_CreditReferContractDsc : Form
    {
        private readonly DataGridView grid = new DataGridView();

        /// <summary>
        /// 选中的合同明细（一张表），取消或未选时为 null
        /// </summary>
        public DataSet SelectData { get; private set; }

        public string GridName
        {
            get { return grid.Name; }
            set { grid.Name = value; }
        }

        public Ft_CreditReferContractDsc()
        {
            Text = "引用合同";
            ClientSize = new System.Drawing.Size(640, 300);
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Button ok = new Button { Text = "确定", Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "取消", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            ok.Click += delegate
            {
                DataTable lines = (DataTable)grid.DataSource;
                DataTable selected = lines.Clone();
                foreach (DataGridViewRow row in grid.Rows.Cast<DataGridViewRow>().Where(r => r.Selected))
                    selected.ImportRow(((DataRowView)row.DataBoundItem).Row);
                if (selected.Rows.Count > 0)
                {
                    SelectData = new DataSet();
                    SelectData.Tables.Add(selected);
                }
                DialogResult = DialogResult.OK;
            };
            CancelButton = cancel;
            Controls.AddRange(new Control[] { grid, ok, cancel });
            DataSet ds;
            if (AppServer.Execute("Ft_Contract_List", new DataSet(), out ds))
                grid.DataSource = ds.Tables[0];
            else
                MessageWindow.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString());
        }
    }
}
