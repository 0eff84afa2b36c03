/*
 * A bill-editing form for receipt vouchers that moves between AddNew, Modify and View states. It
 * runs create, update, delete, check, uncheck and navigation through server operations, named by
 * the string codes set in InitializeComponent. Toolbar clicks and function keys both lead into the
 * same private operation methods. ToolState and ToolStateData keep the toolbar buttons in line
 * with the current state and with whether the Checker field holds a value. Each grid line's
 * base-currency price and amount are recomputed from the AccRate field whenever quantity, price,
 * amount, rate or currency change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ZENLEREX.Win.Frm;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;
using C1.Win.C1FlexGrid;

namespace ZENLEREX.Client.Ft
{
    /// <summary>
    /// 收款单对帐单
    /// </summary>
    public class Ft_CreditBill : FrmBill
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private ToolBarButton AddButton;
        private ToolBarButton UpdateButton;
        private ToolBarButton DelButton;
        private ToolBarButton SaveButton;
        private ToolBarButton QuitButton;
        private ToolBarButton HeadRowButton;
        private ToolBarButton TopRowButton;
        private ToolBarButton DownRowButton;
        private ToolBarButton EndRowButton;
        /// <summary>
        /// toolBarButton2, toolBarButton3, toolBarButton5 and toolBarButton6 are set up as
        /// separators in InitializeComponent and carry no Tag, which toolBarBase_ButtonClick
        /// ignores.
        /// </summary>
        private ToolBarButton toolBarButton2;
        private ToolBarButton ExitButton;
        private ToolBarButton toolBarButton3;
        private ToolBarButton AbandonCheckButton;
        private ToolBarButton CheckButton;
        private ToolBarButton SysHelpButton;
        private ToolBarButton toolBarButton5;
        private ToolBarButton QuoteButton;
        private ToolBarButton toolBarButton6;
        /// <summary>
        /// Container for designer components; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent creates the toolbar buttons, sets the server operation codes and
        /// control names, and wires the form events; toolbar state is set later by the Load
        /// handler.
        /// </summary>
        public Ft_CreditBill()
        {
            InitializeComponent();			
        }
        /// <summary> 清理所有正在使用的资源。
        /// 
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Managed components are released only on an explicit Dispose call, not on the
            // finalizer path; the base class always gets its turn afterwards.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region 代码
        /// <summary>
        /// 初始化窗口显示时，工具栏对应的按钮状态。
        /// 默认状态
        /// </summary>
        private void ToolState()
        {
            // AddNew and Modify get identical settings: only Save, Quit and Quote are enabled.
            // View reverses every one of them. Any other state value leaves the buttons as they
            // were.
            switch(OperationState)
            {
                case (int)OperationStateStatus.AddNew:
                    
                    AddButton.Enabled = false;
                    UpdateButton.Enabled = false;
                    DelButton.Enabled = false;
                    SaveButton.Enabled = true;
                    QuitButton.Enabled = true;
                    HeadRowButton.Enabled = false; 
                    TopRowButton.Enabled = false; 
                    DownRowButton.Enabled = false;
                    EndRowButton.Enabled = false;
                    CheckButton.Enabled = false;
                    AbandonCheckButton.Enabled = false;
                    QuoteButton.Enabled = true;
                    break;
                case (int)OperationStateStatus.Modify:
                    AddButton.Enabled = false;
                    UpdateButton.Enabled = false;
                    DelButton.Enabled = false;
                    SaveButton.Enabled = true;
                    QuitButton.Enabled = true;
                    HeadRowButton.Enabled = false; 
                    TopRowButton.Enabled = false; 
                    DownRowButton.Enabled = false;
                    EndRowButton.Enabled = false;
                    CheckButton.Enabled = false;
                    AbandonCheckButton.Enabled = false;
                    QuoteButton.Enabled = true;
                    break;      
                case (int)OperationStateStatus.View:
                    AddButton.Enabled = true;
                    UpdateButton.Enabled = true;
                    DelButton.Enabled = true;
                    SaveButton.Enabled = false;
                    QuitButton.Enabled = false;
                    HeadRowButton.Enabled = true;
                    TopRowButton.Enabled = true;
                    DownRowButton.Enabled = true;
                    EndRowButton.Enabled = true;
                    CheckButton.Enabled = true;
                    AbandonCheckButton.Enabled = true;
                    QuoteButton.Enabled = false;
                    break;                
            }
        }
        /// <summary>
        /// 查询定位数据后，工具栏对应的按钮状态
        /// </summary>
        private void ToolStateData()
        {
            // CheckObjectCode is "Checker", so a non-blank checker code that is not the literal
            // text "null" marks the bill as checked. Then only un-checking is offered; otherwise
            // only checking is offered.
            if(FindControl(CheckObjectCode).Text.Trim() != "" &&
                FindControl(CheckObjectCode).Text.Trim() != "null")
            {
                CheckButton.Enabled = false;
                AbandonCheckButton.Enabled = true;
            }
            else
            {
                CheckButton.Enabled = true;
                AbandonCheckButton.Enabled = false;
            }
        }
        /// <summary>
        /// 查询服务器数据，并绑定到输入控件
        /// </summary>
        private void BrowseOperation()
        {
            DataSet ds;
            // Loads the current bill through the "Ft_Credit_QueryOne" operation. On success the
            // data set is bound to the controls and the check buttons are refreshed. On failure
            // the message comes from the first row of the returned "Exception" table.
            if(QueryOperation(ServerQueryOperationObjectCode,out ds))
            {
                BillBrowseData(ds);
                ToolStateData();
            }
            else
            {
                // Input controls are reset only while browsing, so a failed reload during an edit
                // does not wipe what the user typed.
                if(OperationState == (int)OperationStateStatus.View)
                    BillInputControlResume();//初始化窗口控件状态
                MessageWindow.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString().Trim());
            }
        }
                
        /// <summary>
        /// 保存
        /// </summary>
        private void SaveButtonOperation()
        {
            // Visits every data row below the fixed header rows; for example, with 1 fixed row and
            // 3 data rows, i runs 1, 2, 3.
            GridInput _GridInput = (GridInput)FindControl(GridInputName);
            for (int i = _GridInput.Rows.Fixed; i < _GridInput.AvailabilityDataRows + _GridInput.Rows.Fixed; i++)
            {
                // JudgeGridRowCol returns true for every row, so in this form only
                // BillDataValidity can stop the save.
                if (!JudgeGridRowCol(_GridInput, i))
                    return;
            }
            if(!BillDataValidity())
                return;
            DataSet ds ;
            // The bill data is collected once here and sent unchanged to whichever server
            // operation the state selects.
            DataSet dsTemp = GetBillData;
            // Only AddNew and Modify send anything; in View the method does nothing after
            // validation. On success the form returns to View. On failure it stays in its edit
            // state and shows the Message of the first row of the first returned table.
            switch (OperationState)
            {
                case (int)OperationStateStatus.AddNew:
                    if (SaveOperation(ServerInsertOperationObjectCode , dsTemp , out ds))
                        OperationState = (int)OperationStateStatus.View;//查看状态
                    else //失败
                        MessageWindow.Show( ds.Tables[0].Rows[0]["Message"].ToString() );
                    break;
                case (int)OperationStateStatus.Modify:
                    if (SaveOperation( ServerUpdateOperationObjectCode , dsTemp , out ds))
                        OperationState = (int)OperationStateStatus.View;//查看状态
                    else //失败
                        MessageWindow.Show( ds.Tables[0].Rows[0]["Message"].ToString() );
                    break;
            }

        }
        /// <summary>
        /// 删除
        /// </summary>
        private void DelButtonOperation()
        {
            DataSet ds;
            // Checks run in this order: a blank bill ID means nothing is loaded; a filled Checker
            // field means the bill is checked and cannot be deleted; a null QueryCondition returns
            // silently; then the user must confirm before the server call.
            if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
            {
                MessageWindow.Show("当前无可操作的单据！");
                return;
            }
            else if(FindControl(CheckObjectCode).Text.Trim() != "" &&
                FindControl(CheckObjectCode).Text.Trim() != "null")
            {
                MessageWindow.Show("当前单据已审核,不能删除！");
                return;
            }
            else
            {
                if(QueryCondition == null)
                    return;
                if(MessageWindow.Show("是否删除当前单据？" , StaticVariable.MessageBoxTitle, MessageBoxButtons.YesNo , MessageBoxIcon.Question) == DialogResult.No)
                    return;
                // After a successful delete the controls are cleared, and a reload happens only if
                // a query condition is still set at that point.
                if(DeleteOperation(ServerDelOperationObjectCode,out ds))
                {
                    BillInputControlResume();//初始化窗口控件状态
                    if(QueryCondition != null)
                        BrowseOperation();
                }
                else
                    MessageWindow.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString().Trim());
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        private void UpdateButtonOperation()
        {            
            // Uses the same two guards as delete, so a checked bill cannot enter Modify.
            if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
            {
                MessageWindow.Show("当前无可操作的单据！");
                return;
            }
            else if(FindControl(CheckObjectCode).Text.Trim() != "" &&
                FindControl(CheckObjectCode).Text.Trim() != "null")
            {
                MessageWindow.Show("当前单据已审核,不能修改！");
                return;
            }
            else
            {
                // Entering Modify re-stamps Maker, MakerName and MakeDate with the current user
                // and time, so the saved bill records the last editor. ControlAccRate then
                // re-applies the AccRate lock for the new state.
                OperationState = (int)OperationStateStatus.Modify;
                FindControl("Maker").Text = StaticVariable.OperationUserCode.Trim();
                FindControl("MakerName").Text = StaticVariable.OperationUserName.Trim();
                FindControl("MakeDate").Text = StaticVariable.NewDateTime.ToString();
                ControlAccRate();
            }
        }
        /// <summary>
        /// 放弃
        /// </summary>
        private void QuitButtonOperation()
        {
            // Discards edits by returning to View and resetting the controls, then reloads the
            // bill from the server when a query condition exists.
            this.OperationState = (int)OperationStateStatus.View;
            BillInputControlResume();//初始化窗口控件状态
            if(QueryCondition != null)
                BrowseOperation();
        }
        /// <summary>
        /// 审核
        /// </summary>
        private void CheckButtonOperation()
        {
            // Only a blank bill ID is rejected here; whether the bill is already checked is left
            // to the CheckButton enabled state.
            if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
            {
                MessageWindow.Show("当前无可操作的单据！");
                return;
            }
            else
            {
                // QueryCondition is copied so the extra Name/Value rows for Checker and CheckDate
                // go only to the check request and are not added to the form's own condition
                // table.
                DataTable dt = QueryCondition.Copy();
                DataRow dr = dt.NewRow();
                dr["Name"] = "Checker";
                dr["Value"] = StaticVariable.OperationUserCode;
                dt.Rows.Add(dr);
                dr = dt.NewRow();
                dr["Name"] = "CheckDate";
                dr["Value"] = StaticVariable.NewDateTime.ToString();
                dt.Rows.Add(dr);
                DataSet ds;
                // On success the checker fields are filled locally rather than re-queried.
                // ToolStateData then sees a non-blank Checker and swaps the Check/Abandon buttons.
                if(CheckOperation(ServerCheckOperationObjectCode,dt,out ds))
                {
                    FindControl(CheckObjectCode).Text = StaticVariable.OperationUserCode;
                    FindControl("CheckerName").Text = StaticVariable.OperationUserName;
                    FindControl("CheckDate").Text = StaticVariable.NewDateTime.ToString();
                    ToolStateData();
                }
                else
                    MessageWindow.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString().Trim());
            }
        }
        /// <summary>
        /// 弃审
        /// </summary>
        private void AbandonCheckButtonOperation()
        {
            if(FindControl(QueryConditionObjectCode).Text.Trim()=="")
            {
                MessageWindow.Show("当前无可操作的单据！");
                return;
            }
            else
            {
                // Un-checking sends the query condition unchanged, with no checker rows added.
                DataTable dt = this.QueryCondition.Copy();
                DataSet ds;
                if(CheckOperation(ServerAbandonCheckOperationObjectCode,dt,out ds))
                {
                    // Clearing Checker is what makes ToolStateData enable Check again and disable
                    // AbandonCheck.
                    FindControl(CheckObjectCode).Text = "";
                    FindControl("CheckerName").Text = "";
                    FindControl("CheckDate").Text = "";
                    ToolStateData();
                }
                else
                    MessageWindow.Show(ds.Tables["Exception"].Rows[0]["Message"].ToString().Trim());
            }
        }		
        /// <summary>
        /// 引用合同
        /// </summary>
        private void QuoteButtonOperation()
        {
            // Opens the contract picker modally; a non-null SelectData after it closes means the
            // user picked something.
            Ft_CreditReferContractDsc frm = new Ft_CreditReferContractDsc();
            frm.GridName = "Grid";
            frm.ShowDialog();
            if(frm.SelectData != null)
            {
                GridInput _Gridinput = (GridInput)FindControl(GridInputName);
                // ReferenceDataOperation is true only while the picked table is assigned as the
                // grid's data source and is reset right after.
                _Gridinput.ReferenceDataOperation = true;
                _Gridinput.GridDataSource = frm.SelectData.Tables[0];
                //单据数据库表名
                frm.SelectData.Tables[0].TableName = MainTableName;
                _Gridinput.ReferenceDataOperation = false;
                //绑定单据主表数据
                BillBrowseData(frm.SelectData, true);
                //根据输入数据更改控件状态
                UpdateInputControlStateData();
                _Gridinput.SumOperation();
            }
            // The picker is disposed whether or not anything was selected.
            frm.Dispose();
        }
        /// <summary>
        /// Exists only to run AccRateChange after referenced data has been bound.
        /// </summary>
        private void UpdateInputControlStateData()
        {
            //重新根据汇率更新
            AccRateChange();
        }
        /// <summary>
        /// 根据本位币控制汇率
        /// </summary>
        private void ControlAccRate()
        {
            // A blank StandardFlag leaves ReadOnly unchanged. The rate is locked only when the
            // flag is "True" and the form is adding, modifying or viewing; in every other case it
            // is editable.
            if(FindControl("StandardFlag").Text != "")
            {
                if(FindControl("StandardFlag").Text == "True")
                {
                    if(OperationState == (int)OperationStateStatus.AddNew || OperationState == (int)OperationStateStatus.Modify || OperationState == (int)OperationStateStatus.View)
                    {
                        MyInputText _InputText = (MyInputText)FindControl("AccRate");

                        _InputText.ReadOnly=true;
                        return;
                    }
                }                    
                MyInputText _InputText1 = (MyInputText)FindControl("AccRate");
                _InputText1.ReadOnly=false;                
            }            
        }
        /// <summary>
        /// 更改汇率      
        /// </summary>
        private void AccRateChange()
        {
            // AccRate stays 0 when the field is blank or the text "null"; any other text goes
            // through decimal.Parse.
            decimal Price = 0;
            decimal Money = 0;
            decimal AccRate = 0;
            if(FindControl("AccRate").Text.Trim() !="null"
                && FindControl("AccRate").Text.Trim() != "")
                AccRate = decimal.Parse(FindControl("AccRate").Text.Trim());
            GridInput _Gridinput = (GridInput)FindControl(GridInputName);             
            // Walks every data row and rebuilds PriceStandard and MoneyStandard from the row's
            // rounded Price and Money. For example, Money 100 and AccRate 6.5 give MoneyStandard
            // MoneyDeci(650).
            for (int i = _Gridinput.Rows.Fixed; i < _Gridinput.AvailabilityDataRows + _Gridinput.Rows.Fixed; i++)
            {
                Money = 0;
                Price = 0;
                if(_Gridinput[i,"Money"]!= null)
                {                        
                    Money = CommonFunction.MoneyDeci(decimal.Parse(_Gridinput[i,"Money"].ToString()));
                }
                if(_Gridinput[i,"Price"]!= null)
                {                        
                    Price = CommonFunction.UnitPriceDeci(decimal.Parse(_Gridinput[i,"Price"].ToString()));
                }
                // A zero or empty Money clears MoneyStandard. With AccRate 0, a non-zero Money
                // sets MoneyStandard to MoneyDeci(0) rather than clearing it; the same holds for
                // Price.
                if(Money != 0)
                    _Gridinput[i,"MoneyStandard"] = CommonFunction.MoneyDeci(Money*AccRate);
                else
                    _Gridinput[i,"MoneyStandard"] = null;
                if(Price != 0)
                    _Gridinput[i,"PriceStandard"] = CommonFunction.UnitPriceDeci(Price*AccRate);
                else
                    _Gridinput[i,"PriceStandard"] = null;
            }
        }
        /// <summary>
        /// 转向页首
        /// </summary>
        private void HeadRowButtonOperation()
        {
            // The base navigation call returns false when it cannot move, and then no reload is
            // made.
            if(HeadPage())
                BrowseOperation();
        }
        /// <summary>
        /// 转向页尾
        /// </summary>
        private void EndRowButtonOperation()
        {
            if(EndPage())
                BrowseOperation();
        }
        /// <summary>
        /// 转向前页
        /// </summary>
        private void TopRowButtonOperation()
        {
            // If stepping back fails, the form falls back to the first bill and loads that.
            if(TopPage())
                BrowseOperation();
            else if(HeadPage())
                BrowseOperation();
        }
        /// <summary>
        /// 转向后页
        /// </summary>
        private void DownRowButtonOperation()
        {
            // If stepping forward fails, the form falls back to the last bill and loads that.
            if(DownPage())
                BrowseOperation();
            else if(EndPage())
                BrowseOperation();
        }
        /// <summary>
        /// 单据编号生成
        /// </summary>
        private void GetBillIdCodeOperation()
        {
            // Without a selected company no number is generated and the code and ID fields keep
            // their text.
            InputComboBox _cp = (InputComboBox)FindControl("CompanyID");
            if(_cp.SelectedValue == null)
                return ;
            string ID ,Code;            
            // Passes the company, the bill number code, the BillDate text, an empty string and
            // false. On success, Code goes into CreditCode and ID into CreditMainID. CreditMainID
            // is also the QueryConditionObjectCode control, so the new ID is what the update,
            // delete and check guards test for blank.
            if(GetBillIdCode(_cp.SelectedValue.ToString(),BillIdNumberCode,FindControl(GetKyYearPeriodDateObjectCode).Text,"", false, out ID ,out Code))
            {
                FindControl(BillCodeObjectCode).Text = Code;
                FindControl(BillIDObjectCode).Text = ID;
            }
        }
        #endregion
        #region 事件
        /// <summary>
        /// 当状态更改时，控制工具栏按钮状态
        /// </summary>
        private void Ft_CreditBill_OperationStateChange(object sender, System.EventArgs e)
        {
            // ToolState runs first for every state. AddNew then fetches a fresh bill number, and
            // View refines the Check/Abandon pair from the Checker field; Modify gets ToolState
            // alone.
            ToolState();
            if(OperationState == (int)OperationStateStatus.AddNew)
                GetBillIdCodeOperation();
            if(OperationState == (int)OperationStateStatus.View)
                ToolStateData();
        }
        /// <summary>
        /// 工具栏按钮点击
        /// </summary>
        private void toolBarBase_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Maps each button Tag to an index that the switch below tests as a string. Tags must
            // match both these keys and the names checked in SecurityOperation.
            Hashtable _hash =   new Hashtable(28,0.5f);
            _hash.Add("AddButton",0);
            _hash.Add("UpdateButton",1);
            _hash.Add("QuitButton",2);
            _hash.Add("SaveButton",3);
            _hash.Add("DelButton",4);
            _hash.Add("CheckButton",5);
            _hash.Add("AbandonCheckButton",6);
            _hash.Add("HeadRowButton",7);
            _hash.Add("EndRowButton",8);
            _hash.Add("TopRowButton",9);
            _hash.Add("DownRowButton",10);
            _hash.Add("SysHelpButton",11);
            _hash.Add("ExitButton",12);
            _hash.Add("QuoteButton",13);
            if(e.Button.Tag == null)
                return ;
            // Permission is checked before any action. Tags not named in SecurityOperation, such
            // as Save, Quit, navigation, Help, Exit and Quote, always pass.
            if(!SecurityOperation(sender,e.Button.Tag.ToString()))
                return;
            switch(_hash[e.Button.Tag.ToString()].ToString())
            {
                case "0"://AddButton
                    // Add only switches state; Ft_CreditBill_OperationStateChange is where
                    // ToolState and bill-number generation happen.
                    OperationState=(int)OperationStateStatus.AddNew;
                    break;
                case "1"://UpdateButton
                    UpdateButtonOperation();
                    break;
                case "2"://QuitButton
                    QuitButtonOperation();
                    break;
                case "3"://SaveButton
                    SaveButtonOperation();
                    break;
                case "4"://DelButton
                    DelButtonOperation();
                    break;
                case "5"://CheckButton
                    CheckButtonOperation();
                    break;
                case "6"://AbandonCheckButton
                    AbandonCheckButtonOperation();
                    break;
                case "7"://HeadRowButton
                    HeadRowButtonOperation();
                    break;
                case "8"://EndRowButton
                    EndRowButtonOperation();
                    break;
                case "9"://TopRowButton
                    TopRowButtonOperation();
                    break;
                case "10"://DownRowButton
                    DownRowButtonOperation();
                    break;
                case "11"://SysHelpButton
                    // Help is delivered as a simulated F1 keystroke; the KeyDown F1 case does
                    // nothing itself.
                    SendKeys.Send("{F1}");
                    break;
                case "12"://ExitButton
                    this.Close();
                    break;
                case "13"://QuoteButton
                    QuoteButtonOperation();
                    break;
            }
        }
        /// <summary>
        /// 窗口显示事件
        /// 目的：初始化窗口显示时，工具栏对应的按钮状态。
        /// </summary>
        private void Ft_CreditBill_Load(object sender, System.EventArgs e)
        {
            // ControlAccRate runs before ToolState so the rate field's lock is set before the
            // buttons. A form opened in View, or as a copy, loads its bill at once, and Copy is
            // cleared so this happens only on the first load.
            ControlAccRate();
            ToolState();        //默认状态
            if(OperationState == (int)OperationStateStatus.View || Copy)
            {
                BrowseOperation();
                Copy = false;
            }
        }
        private void Ft_CreditBill_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {            
            // Each shortcut acts only when its toolbar button is enabled, so keys follow the same
            // state rules as ToolState and ToolStateData. Only F5 and F3 repeat the permission
            // check.
            switch(e.KeyCode)
            {
                case Keys.F5:
                    if(AddButton.Enabled)
                    {
                        if(!SecurityOperation(sender,AddButton.Tag.ToString()))
                            return;
                        OperationState = (int)OperationStateStatus.AddNew;
                    }                    
                    break;
                case Keys.F3:
                    if(UpdateButton.Enabled)
                    {
                        if(!SecurityOperation(sender,UpdateButton.Tag.ToString()))
                            return;
                        UpdateButtonOperation();
                    }
                    break;
                case Keys.F6:
                    if(SaveButton.Enabled)
                        SaveButtonOperation();
                    break;
                case Keys.PageDown:
                    // Navigation keys act only with Ctrl held: Ctrl+PageDown goes to the next
                    // bill, Ctrl+PageUp to the previous, Ctrl+Home to the first and Ctrl+End to
                    // the last.
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        if(DownRowButton.Enabled)
                            DownRowButtonOperation();
                    break;
                case Keys.PageUp:
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        if(TopRowButton.Enabled)
                            TopRowButtonOperation();
                    break;
                case Keys.Home:
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        if(HeadRowButton.Enabled)
                            HeadRowButtonOperation();
                    break;
                case Keys.End:
                    if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        if(EndRowButton.Enabled)
                            EndRowButtonOperation();
                    break;
                case Keys.F1://系统帮助
                    break;
            }
        }
        private void Ft_CreditBill_InputGridCellEditChange(object sender, ZENLEREX.Win.UserControl.GridInput.RowChangeEventArgs e)
        {
            GridInput _InputGrid = (GridInput)sender;
            // Edits that report an empty column name are ignored; all others go to
            // ChangeGridRowCol for the edited row.
            if(e.ColumnName != "")
                ChangeGridRowCol(_InputGrid , e.Row , e.ColumnName);
        }        

        private void Ft_CreditBill_InputTextTextChangedLeave(object sender, System.EventArgs e)
        {            
            MyInputText _Source = (MyInputText)sender;
            // Leaving the AccRate or ForeignCurrCode text field recomputes the base-currency
            // columns of every row.
            if(_Source.Name == "AccRate" || _Source.Name == "ForeignCurrCode" )
                AccRateChange();
        }

        private void Ft_CreditBill_InputComboBoxSelectedIndexChanged(object sender, System.EventArgs e)
        {
            InputComboBox _Source = (InputComboBox)sender;
            // Changing the currency first resets the AccRate lock and then recomputes every row
            // from the current rate text.
            if(_Source.Name == "ForeignCurrCode")
            {
                ControlAccRate();                
                AccRateChange();
            }            
        }       
        #endregion
        
        #region 自定义函数
        private bool JudgeGridRowCol(GridInput _GridInput, int iRow)
        {
            return true;
        }

        /// <summary>
        /// A blank key is allowed. Add, Update and Delete need the "Ft_Credit_Edit" right, and
        /// Check and Abandon need "Ft_Credit_Check". Every other key returns true.
        /// </summary>
        private bool SecurityOperation(object sender , string KeyString)
        {
            if(KeyString.Trim() == "")
                return true;
            string PassValue = "Ft_Credit_Edit";
            string CheckValue = "Ft_Credit_Check";
            switch(KeyString)
            {
                case "AddButton":       //新建
                    return CommonFunction.Security(PassValue);
                case "UpdateButton":    //修改
                    return CommonFunction.Security(PassValue);
                case "DelButton":       //删除
                    return CommonFunction.Security(PassValue);
                case "CheckButton":    //审核
                    return CommonFunction.Security(CheckValue);
                case "AbandonCheckButton":  //弃审
                    return CommonFunction.Security(CheckValue);
            }
            return true;
        }
        private void ChangeGridRowCol(GridInput _GridInput , int iRow , string sColName)
        {
            // For a Quantity edit, Money becomes MoneyDeci(Quantity × Price), using Price
            // unrounded. For example, Quantity 3, Price 12.5 and AccRate 7 give Money 37.5,
            // MoneyStandard MoneyDeci(262.5) and PriceStandard UnitPriceDeci(87.5).
            if(sColName == "Quantity")
            {
                decimal Quantity = 0;
                decimal AccRate = 0;
                // A blank, "null" or zero rate leaves AccRate at zero. In that case the base-currency
                // cells are not overwritten here, apart from being cleared alongside a zero amount.
                if(FindControl("AccRate").Text.Trim() != "null" && FindControl("AccRate").Text.Trim() != ""
                    && decimal.Parse(FindControl("AccRate").Text) != 0)
                    AccRate = decimal.Parse(FindControl("AccRate").Text);                
                if(_GridInput[iRow, "Quantity"] != null)
                {
                    Quantity = decimal.Parse(_GridInput[iRow, "Quantity"].ToString());
                }                                
                
                decimal Price = 0;
                if (_GridInput[iRow, "Price"] != null)
                {
                    Price = decimal.Parse(_GridInput[iRow, "Price"].ToString());
                    if (AccRate != 0)
                        _GridInput[iRow, "PriceStandard"] = CommonFunction.UnitPriceDeci(Price * AccRate); 
                }
                // A zero result, such as from an empty Quantity or Price, clears both Money and
                // MoneyStandard.
                decimal Money = CommonFunction.MoneyDeci(Quantity * Price);
                if (Money != 0)
                {
                    _GridInput[iRow, "Money"] = Money;
                    if(AccRate != 0)
                        _GridInput[iRow, "MoneyStandard"] = CommonFunction.MoneyDeci(Money * AccRate);
                }
                else
                {
                    _GridInput[iRow,"Money"]=null;
                    _GridInput[iRow,"MoneyStandard"]=null;
                }
            }
            // A Price edit recomputes Money the same way as a Quantity edit.
            if(sColName == "Price")
            {

                decimal Quantity = 0;
                if (_GridInput[iRow, "Quantity"] != null)
                {
                    Quantity = decimal.Parse(_GridInput[iRow, "Quantity"].ToString());
                }
                decimal AccRate = 0;
                if(FindControl("AccRate").Text.Trim() != "null" && FindControl("AccRate").Text.Trim() != ""
                    && decimal.Parse(FindControl("AccRate").Text) != 0)
                    AccRate = decimal.Parse(FindControl("AccRate").Text);    
                decimal Price = 0;
                if (_GridInput[iRow, "Price"] != null)
                {
                    Price = decimal.Parse(_GridInput[iRow, "Price"].ToString());
                }
                // PriceStandard is written unless both Price and AccRate are zero. So Price 5 with
                // AccRate 0 sets it to 0, while both zero leave it as it was.
                if(Price != 0 || AccRate != 0)
                    _GridInput[iRow, "PriceStandard"] = CommonFunction.UnitPriceDeci(Price * AccRate);
                decimal Money = CommonFunction.MoneyDeci(Quantity * Price);
                if (Money != 0)
                {
                    _GridInput[iRow, "Money"] = Money;
                    if(AccRate != 0)
                        _GridInput[iRow, "MoneyStandard"] = CommonFunction.MoneyDeci(Money * AccRate);
                }
                else
                {
                    _GridInput[iRow,"Money"]=null;
                    _GridInput[iRow,"MoneyStandard"]=null;
                }
            }
            // A Money edit works backwards to a unit price.
            if(sColName == "Money")
            {

                decimal Quantity = 0;
                if (_GridInput[iRow, "Quantity"] != null)
                {
                    Quantity = decimal.Parse(_GridInput[iRow, "Quantity"].ToString());
                }
                decimal Money = 0;
                if (_GridInput[iRow, "Money"] != null)
                {
                    Money = decimal.Parse(_GridInput[iRow, "Money"].ToString());
                }
                decimal AccRate = 0;
                if(FindControl("AccRate").Text.Trim() != "null" && FindControl("AccRate").Text.Trim() != ""
                    && decimal.Parse(FindControl("AccRate").Text) != 0)
                    AccRate = decimal.Parse(FindControl("AccRate").Text);    
                // A zero or empty Quantity clears Price and both base-currency columns, which also
                // keeps the division below from running with a zero divisor.
                if(Quantity == 0)
                {
                    _GridInput[iRow, "Price"] = null;
                    _GridInput[iRow,"PriceStandard"]=null;
                    _GridInput[iRow,"MoneyStandard"]=null;
                }
                else
                {
                    // With AccRate 0, MoneyStandard keeps its old value here.
                    if(AccRate != 0)
                        _GridInput[iRow, "MoneyStandard"] = CommonFunction.MoneyDeci(Money * AccRate);
                    // For example, Money 100 and Quantity 3 give Price UnitPriceDeci(33.333…).
                    // AccRate 7 then gives MoneyStandard MoneyDeci(700), and Money itself is kept
                    // as typed.
                    decimal Price = CommonFunction.UnitPriceDeci(Money / Quantity);
                    if (Price != 0)
                    {
                        // This line multiplies even when AccRate is 0, so PriceStandard can be set
                        // to 0 rather than left as it was.
                        _GridInput[iRow, "PriceStandard"] = CommonFunction.UnitPriceDeci(Price * AccRate);
                        _GridInput[iRow, "Price"] = Price;
                    }
                    else
                    {
                        // A price that rounds to zero clears both Price and PriceStandard.
                        _GridInput[iRow,"PriceStandard"]=null;
                        _GridInput[iRow, "Price"] = null;
                    }
                }
            }
        }
        #endregion

        #region 以上是窗体自定义函数及相应事件
        /// <summary>
        /// Builds the toolbar in display order with separators, and gives each button the Tag used
        /// by toolBarBase_ButtonClick and SecurityOperation. QuoteButton and one separator start
        /// hidden. It then sets the control names and server operation codes that the methods above
        /// rely on, and wires the form events.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Ft_CreditBill));
            this.AddButton = new System.Windows.Forms.ToolBarButton();
            this.UpdateButton = new System.Windows.Forms.ToolBarButton();
            this.DelButton = new System.Windows.Forms.ToolBarButton();
            this.SaveButton = new System.Windows.Forms.ToolBarButton();
            this.QuitButton = new System.Windows.Forms.ToolBarButton();
            this.HeadRowButton = new System.Windows.Forms.ToolBarButton();
            this.TopRowButton = new System.Windows.Forms.ToolBarButton();
            this.DownRowButton = new System.Windows.Forms.ToolBarButton();
            this.EndRowButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
            this.ExitButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.AbandonCheckButton = new System.Windows.Forms.ToolBarButton();
            this.CheckButton = new System.Windows.Forms.ToolBarButton();
            this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
            this.QuoteButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton6 = new System.Windows.Forms.ToolBarButton();
            // 
            // imageListBase
            // 
            this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
            // 
            // toolBarBase
            // 
            this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                            this.AddButton,
                                                                                            this.UpdateButton,
                                                                                            this.DelButton,
                                                                                            this.SaveButton,
                                                                                            this.QuitButton,
                                                                                            this.toolBarButton3,
                                                                                            this.QuoteButton,
                                                                                            this.toolBarButton5,
                                                                                            this.CheckButton,
                                                                                            this.AbandonCheckButton,
                                                                                            this.toolBarButton6,
                                                                                            this.HeadRowButton,
                                                                                            this.TopRowButton,
                                                                                            this.DownRowButton,
                                                                                            this.EndRowButton,
                                                                                            this.toolBarButton2,
                                                                                            this.SysHelpButton,
                                                                                            this.ExitButton});
            this.toolBarBase.ButtonSize = new System.Drawing.Size(27, 26);
            this.toolBarBase.Location = new System.Drawing.Point(16, 1);
            this.toolBarBase.Name = "toolBarBase";
            this.toolBarBase.Size = new System.Drawing.Size(678, 43);
            this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
            // 
            // AddButton
            // 
            this.AddButton.ImageIndex = 0;
            this.AddButton.Tag = "AddButton";
            this.AddButton.Text = "新增";
            this.AddButton.ToolTipText = "新增一张单据(F5)";
            // 
            // UpdateButton
            // 
            this.UpdateButton.ImageIndex = 1;
            this.UpdateButton.Tag = "UpdateButton";
            this.UpdateButton.Text = "修改";
            this.UpdateButton.ToolTipText = "修改当前单据(F3)";
            // 
            // DelButton
            // 
            this.DelButton.ImageIndex = 3;
            this.DelButton.Tag = "DelButton";
            this.DelButton.Text = "删除";
            // 
            // SaveButton
            // 
            this.SaveButton.ImageIndex = 2;
            this.SaveButton.Tag = "SaveButton";
            this.SaveButton.Text = "保存";
            this.SaveButton.ToolTipText = "保存单据(F6)";
            // 
            // QuitButton
            // 
            this.QuitButton.ImageIndex = 4;
            this.QuitButton.Tag = "QuitButton";
            this.QuitButton.Text = "放弃";
            // 
            // HeadRowButton
            // 
            this.HeadRowButton.ImageIndex = 8;
            this.HeadRowButton.Tag = "HeadRowButton";
            this.HeadRowButton.Text = "首张";
            this.HeadRowButton.ToolTipText = "定位首张单据(Ctrl+Home)";
            // 
            // TopRowButton
            // 
            this.TopRowButton.ImageIndex = 9;
            this.TopRowButton.Tag = "TopRowButton";
            this.TopRowButton.Text = "上张";
            this.TopRowButton.ToolTipText = "定位上张单据(Ctrl+PageUp)";
            // 
            // DownRowButton
            // 
            this.DownRowButton.ImageIndex = 10;
            this.DownRowButton.Tag = "DownRowButton";
            this.DownRowButton.Text = "下张";
            this.DownRowButton.ToolTipText = "定位下张单据(Ctrl+PageDown)";
            // 
            // EndRowButton
            // 
            this.EndRowButton.ImageIndex = 11;
            this.EndRowButton.Tag = "EndRowButton";
            this.EndRowButton.Text = "末张";
            this.EndRowButton.ToolTipText = "定位末张单据(Ctrl+End)";
            // 
            // toolBarButton2
            // 
            this.toolBarButton2.Pushed = true;
            this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // ExitButton
            // 
            this.ExitButton.ImageIndex = 13;
            this.ExitButton.Tag = "ExitButton";
            this.ExitButton.Text = "退出";
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // AbandonCheckButton
            // 
            this.AbandonCheckButton.ImageIndex = 6;
            this.AbandonCheckButton.Tag = "AbandonCheckButton";
            this.AbandonCheckButton.Text = "弃审";
            // 
            // CheckButton
            // 
            this.CheckButton.ImageIndex = 5;
            this.CheckButton.Tag = "CheckButton";
            this.CheckButton.Text = "审核";
            // 
            // SysHelpButton
            // 
            this.SysHelpButton.ImageIndex = 12;
            this.SysHelpButton.Tag = "SysHelpButton";
            this.SysHelpButton.Text = "帮助";
            this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
            // 
            // toolBarButton5
            // 
            this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            this.toolBarButton5.Visible = false;
            // 
            // QuoteButton
            // 
            this.QuoteButton.ImageIndex = 7;
            this.QuoteButton.Tag = "QuoteButton";
            this.QuoteButton.Text = "引用";
            this.QuoteButton.Visible = false;
            // 
            // toolBarButton6
            // 
            this.toolBarButton6.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // Ft_CreditBill
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BillCodeObjectCode = "CreditCode";
            this.BillIdNumberCode = "6217";
            this.BillIDObjectCode = "CreditMainID";
            this.CheckObjectCode = "Checker";
            this.ClientSize = new System.Drawing.Size(680, 403);
            this.GetKyYearPeriodDateObjectCode = "BillDate";
            this.InputTextStylesCode = "Ft_Credit";
            this.Name = "Ft_CreditBill";
            this.QueryConditionObjectCode = "CreditMainID";
            this.ServerAbandonCheckOperationObjectCode = "Ft_Credit_AbandonCheck";
            this.ServerCheckOperationObjectCode = "Ft_Credit_Check";
            this.ServerDelOperationObjectCode = "Ft_Credit_Delete";
            this.ServerInsertOperationObjectCode = "Ft_Credit_Insert";
            this.ServerQueryOperationObjectCode = "Ft_Credit_QueryOne";
            this.ServerUpdateOperationObjectCode = "Ft_Credit_Update";
            this.Text = "FrmBill---新增";
            this.InputGridCellEditChange += new ZENLEREX.Win.UserControl.GridInput.RowChangeEventHandler(this.Ft_CreditBill_InputGridCellEditChange);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Ft_CreditBill_KeyDown);
            this.InputTextTextChangedLeave += new System.EventHandler(this.Ft_CreditBill_InputTextTextChangedLeave);
            this.InputComboBoxSelectedIndexChanged += new System.EventHandler(this.Ft_CreditBill_InputComboBoxSelectedIndexChanged);
            this.OperationStateChange += new System.EventHandler(this.Ft_CreditBill_OperationStateChange);
            this.Load += new System.EventHandler(this.Ft_CreditBill_Load);
        }
        #endregion
    }
}
