using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Stubs;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

namespace ZENLEREX.Win.Frm
{
    /// <summary>
    /// 单据窗口基类：工具栏，按输入样式生成的表头输入控件与明细表格，单据状态，以及应用服务器的单据操作
    /// </summary>
    public class FrmBill : Form
    {
        protected ToolBar toolBarBase = new ToolBar();
        protected ImageList imageListBase = new ImageList();
        private readonly Dictionary<string, Control> inputs = new Dictionary<string, Control>();
        private GridInput grid;
        private string inputTextStylesCode;
        private string detailTableName;
        private int operationState = (int)OperationStateStatus.AddNew;

        public event GridInput.RowChangeEventHandler InputGridCellEditChange;
        public event EventHandler InputTextTextChangedLeave;
        public event EventHandler InputComboBoxSelectedIndexChanged;
        public event EventHandler OperationStateChange;

        public string BillCodeObjectCode { get; set; }
        public string BillIdNumberCode { get; set; }
        public string BillIDObjectCode { get; set; }
        public string CheckObjectCode { get; set; }
        public string GetKyYearPeriodDateObjectCode { get; set; }
        public string QueryConditionObjectCode { get; set; }
        public string ServerQueryOperationObjectCode { get; set; }
        public string ServerInsertOperationObjectCode { get; set; }
        public string ServerUpdateOperationObjectCode { get; set; }
        public string ServerDelOperationObjectCode { get; set; }
        public string ServerCheckOperationObjectCode { get; set; }
        public string ServerAbandonCheckOperationObjectCode { get; set; }
        public string MainTableName { get; private set; }
        public string GridInputName { get; private set; }

        /// <summary>
        /// 当前单据的查询条件（Name、Value），无单据时为 null
        /// </summary>
        public DataTable QueryCondition { get; set; }

        public bool Copy { get; set; }

        public FrmBill()
        {
            toolBarBase.ImageList = imageListBase;
            KeyPreview = true;
            Controls.Add(toolBarBase);
        }

        protected override void OnLoad(EventArgs e)
        {
            // 没有图标时，按钮按其文字的大小显示
            if (imageListBase.Images.Count == 0)
                toolBarBase.ButtonSize = System.Drawing.Size.Empty;
            base.OnLoad(e);
        }

        /// <summary>
        /// 输入样式编码：读取 Styles\编码.xml，生成带标签的表头输入控件与明细表格
        /// </summary>
        public string InputTextStylesCode
        {
            get { return inputTextStylesCode; }
            set
            {
                inputTextStylesCode = value;
                XElement style = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Styles", value + ".xml"));
                MainTableName = (string)style.Attribute("MainTable");
                detailTableName = (string)style.Attribute("DetailTable");
                GridInputName = (string)style.Attribute("GridInputName");
                Panel panel = new Panel();
                int shown = 0;
                foreach (XElement field in style.Elements("Field"))
                {
                    Control input = field.Attribute("List") == null ? (Control)new MyInputText() : new InputComboBox();
                    input.Name = (string)field.Attribute("Name");
                    input.Tag = field;
                    inputs.Add(input.Name, input);
                    panel.Controls.Add(input);
                    if (Flag(input, "Hidden"))
                        input.Visible = false;
                    else
                    {
                        Label label = new Label { Text = (string)field.Attribute("Caption"), TextAlign = System.Drawing.ContentAlignment.MiddleRight };
                        label.SetBounds(shown % 3 * 226, shown / 3 * 26 + 4, 70, 22);
                        input.SetBounds(label.Right + 4, label.Top, 146, 22);
                        panel.Controls.Add(label);
                        shown++;
                    }
                    MyInputText text = input as MyInputText;
                    if (text != null)
                        text.Leave += (sender, e) =>
                        {
                            if (!text.Modified)
                                return;
                            text.Modified = false;
                            InputTextTextChangedLeave?.Invoke(text, e);
                        };
                    InputComboBox box = input as InputComboBox;
                    if (box != null)
                        box.SelectionChangeCommitted += (sender, e) =>
                        {
                            FillFromList(box);
                            InputComboBoxSelectedIndexChanged?.Invoke(box, e);
                        };
                }
                panel.Height = (shown + 2) / 3 * 26 + 8;
                panel.Dock = DockStyle.Top;
                grid = new GridInput(style.Elements("Column")) { Name = GridInputName, Dock = DockStyle.Fill };
                grid.RowChange += (sender, e) => InputGridCellEditChange?.Invoke(sender, e);
                inputs.Add(GridInputName, grid);
                Controls.Add(panel);
                Controls.Add(grid);
                grid.BringToFront();
                toolBarBase.SendToBack();
                foreach (InputComboBox box in inputs.Values.OfType<InputComboBox>())
                {
                    XElement field = (XElement)box.Tag;
                    DataSet ds;
                    if (!AppServer.Execute("Sys_List", CommonFunction.Condition("Table", (string)field.Attribute("List")), out ds))
                        continue;
                    box.DisplayMember = (string)field.Attribute("Display");
                    box.ValueMember = box.Name;
                    box.DataSource = ds.Tables[0];
                }
            }
        }

        /// <summary>
        /// 名称对应的输入控件或表格
        /// </summary>
        public Control FindControl(string name)
        {
            return inputs[name];
        }

        /// <summary>
        /// 单据状态：新增、修改时可输入，查看时只读；进入新增时清空单据，默认单据日期与制单人
        /// </summary>
        public int OperationState
        {
            get { return operationState; }
            set
            {
                operationState = value;
                foreach (Control c in inputs.Values)
                {
                    bool readOnly = value == (int)OperationStateStatus.View || Flag(c, "ReadOnly");
                    if (c is TextBoxBase)
                        ((TextBoxBase)c).ReadOnly = readOnly;
                    else if (c is DataGridView)
                        ((DataGridView)c).ReadOnly = readOnly;
                    else
                        c.Enabled = !readOnly;
                }
                if (value == (int)OperationStateStatus.AddNew)
                {
                    BillInputControlResume();
                    FindControl(GetKyYearPeriodDateObjectCode).Text = StaticVariable.NewDateTime.ToString("yyyy-MM-dd");
                    FindControl("Maker").Text = StaticVariable.OperationUserCode;
                    FindControl("MakerName").Text = StaticVariable.OperationUserName;
                    FindControl("MakeDate").Text = StaticVariable.NewDateTime.ToString();
                }
                OperationStateChange?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 清空输入控件与表格；下拉列表回到第一项
        /// </summary>
        public void BillInputControlResume()
        {
            foreach (MyInputText text in inputs.Values.OfType<MyInputText>())
                text.Text = "";
            foreach (InputComboBox box in inputs.Values.OfType<InputComboBox>())
                if (box.Items.Count > 0)
                {
                    box.SelectedIndex = 0;
                    FillFromList(box);
                }
            grid.GridDataSource = new DataTable();
        }

        public void BillBrowseData(DataSet ds)
        {
            BillBrowseData(ds, false);
        }

        /// <summary>
        /// 主表数据绑定到同名控件，明细绑定到表格；reference 为真时只绑定主表中有的列
        /// </summary>
        public void BillBrowseData(DataSet ds, bool reference)
        {
            DataTable main = ds.Tables[MainTableName];
            foreach (DataColumn column in main.Columns)
                if (inputs.ContainsKey(column.ColumnName))
                {
                    Control input = inputs[column.ColumnName];
                    string value = main.Rows[0][column].ToString();
                    if (input is InputComboBox)
                        ((InputComboBox)input).SelectedValue = value;
                    else
                        input.Text = value;
                }
            if (!reference)
                grid.GridDataSource = ds.Tables[detailTableName];
        }

        /// <summary>
        /// 单据数据：主表一行取自输入控件，明细取自表格的数据行，各带单据ID
        /// </summary>
        protected DataSet GetBillData
        {
            get
            {
                DataSet ds = new DataSet();
                DataTable main = ds.Tables.Add(MainTableName);
                List<Control> fields = inputs.Values.Where(c => c != grid).ToList();
                foreach (Control c in fields)
                    main.Columns.Add(c.Name);
                main.Rows.Add(fields.Select(InputValue).ToArray());
                DataTable detail = ds.Tables.Add(detailTableName);
                detail.Columns.Add(BillIDObjectCode);
                foreach (DataGridViewColumn column in grid.Columns)
                    detail.Columns.Add(column.Name);
                for (int i = grid.Rows.Fixed; i < grid.AvailabilityDataRows + grid.Rows.Fixed; i++)
                {
                    DataRow dr = detail.Rows.Add(FindControl(BillIDObjectCode).Text);
                    foreach (DataGridViewColumn column in grid.Columns)
                        dr[column.Name] = grid[i, column.Name] ?? DBNull.Value;
                }
                return ds;
            }
        }

        /// <summary>
        /// 必填项检查：提示第一个为空的必填项
        /// </summary>
        public bool BillDataValidity()
        {
            foreach (Control c in inputs.Values)
                if (Flag(c, "Required") && InputValue(c).Trim() == "")
                {
                    MessageWindow.Show((string)((XElement)c.Tag).Attribute("Caption") + "不能为空！");
                    return false;
                }
            return true;
        }

        public bool QueryOperation(string operationCode, out DataSet ds)
        {
            return Call(operationCode, QueryCondition, out ds);
        }

        public bool CheckOperation(string operationCode, DataTable condition, out DataSet ds)
        {
            return Call(operationCode, condition, out ds);
        }

        /// <summary>
        /// 保存单据，成功后当前单据为保存的单据
        /// </summary>
        public bool SaveOperation(string operationCode, DataSet bill, out DataSet ds)
        {
            if (!AppServer.Execute(operationCode, bill, out ds))
                return false;
            QueryCondition = Condition(bill.Tables[MainTableName].Rows[0][BillIDObjectCode].ToString());
            return true;
        }

        /// <summary>
        /// 删除当前单据，成功后当前单据为其后一张，没有则为末张，都没有则为 null
        /// </summary>
        public bool DeleteOperation(string operationCode, out DataSet ds)
        {
            string id = QueryCondition.Rows[0]["Value"].ToString();
            if (!Call(operationCode, QueryCondition, out ds))
                return false;
            List<string> bills = BillList();
            string next = bills.Find(b => string.CompareOrdinal(b, id) > 0) ?? bills.LastOrDefault();
            QueryCondition = next == null ? null : Condition(next);
            return true;
        }

        public bool HeadPage()
        {
            return GoPage((bills, current) => 0);
        }

        public bool EndPage()
        {
            return GoPage((bills, current) => bills.Count - 1);
        }

        public bool TopPage()
        {
            return GoPage((bills, current) => current < 0 ? -1 : current - 1);
        }

        public bool DownPage()
        {
            return GoPage((bills, current) => current < 0 ? -1 : current + 1);
        }

        /// <summary>
        /// 取单据ID与编号；编号按公司、单据类型与单据日期的月份递增，prefix 加在编号前，peek 为真时不占用号码
        /// </summary>
        public bool GetBillIdCode(string companyID, string billIdNumberCode, string billDate, string prefix, bool peek, out string id, out string code)
        {
            DataSet ds;
            bool ok = AppServer.Execute("Sys_GetBillIdCode", CommonFunction.Condition("CompanyID", companyID, "NumberCode", billIdNumberCode,
                "BillDate", billDate, "Prefix", prefix, "Peek", peek.ToString()), out ds);
            id = ok ? ds.Tables[0].Rows[0]["ID"].ToString() : null;
            code = ok ? ds.Tables[0].Rows[0]["Code"].ToString() : null;
            return ok;
        }

        /// <summary>
        /// 在服务器的已保存单据序列中移动当前单据；没有目标单据时返回 false
        /// </summary>
        private bool GoPage(Func<List<string>, int, int> target)
        {
            List<string> bills = BillList();
            int i = target(bills, QueryCondition == null ? -1 : bills.IndexOf(QueryCondition.Rows[0]["Value"].ToString()));
            if (i < 0 || i >= bills.Count)
                return false;
            QueryCondition = Condition(bills[i]);
            return true;
        }

        private List<string> BillList()
        {
            DataSet ds;
            AppServer.Execute("Sys_BillList", CommonFunction.Condition("Table", MainTableName, "Key", BillIDObjectCode), out ds);
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList();
        }

        private DataTable Condition(string id)
        {
            return CommonFunction.Condition(QueryConditionObjectCode, id).Tables[0];
        }

        private static bool Call(string operationCode, DataTable condition, out DataSet ds)
        {
            DataSet input = new DataSet();
            if (condition != null)
                input.Tables.Add(condition.Copy());
            return AppServer.Execute(operationCode, input, out ds);
        }

        /// <summary>
        /// 选中一行时，该行其余各列填入同名的输入控件（如币种带出汇率与本位币标志）
        /// </summary>
        private void FillFromList(InputComboBox box)
        {
            DataRowView item = (DataRowView)box.SelectedItem;
            foreach (DataColumn column in item.Row.Table.Columns)
                if (column.ColumnName != box.Name && inputs.ContainsKey(column.ColumnName))
                    inputs[column.ColumnName].Text = item[column.ColumnName].ToString();
        }

        private static string InputValue(Control c)
        {
            InputComboBox box = c as InputComboBox;
            return box == null ? c.Text : Convert.ToString(box.SelectedValue);
        }

        private static bool Flag(Control c, string attribute)
        {
            XElement field = c.Tag as XElement;
            return field != null && (bool?)field.Attribute(attribute) == true;
        }
    }
}
