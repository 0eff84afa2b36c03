/*
 * Checks the bill's life cycle through its toolbar and function keys: saving, modifying, approving
 * and unapproving, deleting, quitting an edit, paging and closing. Each test opens a fresh bill in
 * AddNew state on its own data file. Code gives the code that the nth saved bill is expected to
 * get in the current month.
 */
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Win.Common;

namespace CreditBill.Tests
{
    public class BillTests : BillTestBase
    {
        private string Code(int n)
        {
            // For n = 2 this gives "01-", then the year and month of StaticVariable.NewDateTime,
            // then "-0002".
            return "01-" + StaticVariable.NewDateTime.ToString("yyyyMM") + "-000" + n;
        }

        [Fact]
        public void AddAndSave_TwoLines_ReadsBackFromTheServer()
        {
            Open();
            Pick("ForeignCurrCode", "USD");
            Edit(1, "Quantity", "4");
            Edit(1, "Price", "2.5");
            Edit(2, "Quantity", "8");
            Edit(2, "Money", "100");
            Assert.Empty(Click("SaveButton"));
            Assert.Equal((int)OperationStateStatus.View, Bill.OperationState);
            Assert.True(Button("CheckButton").Enabled);
            Click("QuitButton");
            Assert.Equal(Code(1), Text("CreditCode"));
            Assert.Equal("USD", ((ComboBox)Bill.FindControl("ForeignCurrCode")).SelectedValue);
            Assert.Equal("6.5", Text("AccRate"));
            Assert.Equal(2, Grid.AvailabilityDataRows);
            Assert.Equal(12.5m, Cell(2, "Price"));
            Assert.Equal("合计  数量：12  金额：110  本位币金额：715", Totals);
        }

        [Fact]
        public void Save_IsRefusedWhileARequiredFieldIsBlank()
        {
            Open();
            Bill.FindControl("BillDate").Text = "";
            Assert.Equal(new[] { "单据日期不能为空！" }, Click("SaveButton"));
            Assert.Equal((int)OperationStateStatus.AddNew, Bill.OperationState);
            // HeadPage returns false here, because the refused save left no bill stored to page
            // to.
            Assert.False(Bill.HeadPage());
        }

        [Fact]
        public void ModifyAndSave_ByKeys_StoresTheChange()
        {
            Open();
            Edit(1, "Quantity", "4");
            Edit(1, "Price", "2.5");
            // F6 saves and F3 enters Modify, as the following assertion shows; the new quantity
            // then gives money of 6 × 2.5 = 15.
            Key(Keys.F6);
            Key(Keys.F3);
            Assert.Equal((int)OperationStateStatus.Modify, Bill.OperationState);
            Edit(1, "Quantity", "6");
            Key(Keys.F6);
            Click("QuitButton");
            Assert.Equal(15m, Cell(1, "Money"));
            Assert.Equal((int)OperationStateStatus.View, Bill.OperationState);
        }

        [Fact]
        public void Approve_RefusesModifyAndDelete_UntilUnapproved()
        {
            Open();
            Click("SaveButton");
            Assert.Empty(Click("CheckButton"));
            // Approval stores the operator code, and Update and Delete are then refused with a
            // message each. After Quit the checker's name is shown. Unapproving clears the
            // checker, enables Check again and lets Update enter Modify.
            Assert.Equal("admin", Text("Checker"));
            Assert.False(Button("CheckButton").Enabled);
            Assert.Equal(new[] { "当前单据已审核,不能修改！" }, Click("UpdateButton"));
            Assert.Equal(new[] { "当前单据已审核,不能删除！" }, Click("DelButton"));
            Click("QuitButton");
            Assert.Equal("系统管理员", Text("CheckerName"));
            Assert.Empty(Click("AbandonCheckButton"));
            Assert.Equal("", Text("Checker"));
            Assert.True(Button("CheckButton").Enabled);
            Click("UpdateButton");
            Assert.Equal((int)OperationStateStatus.Modify, Bill.OperationState);
        }

        [Fact]
        public void Approve_WithoutTheCheckRight_LeavesTheBillUnapproved()
        {
            Open("clerk");
            Click("SaveButton");
            // The clerk gets no message, yet Checker is still empty after the bill is reloaded, so
            // the missing right shows only in the stored bill.
            Assert.Empty(Click("CheckButton"));
            Click("QuitButton");
            Assert.Equal("", Text("Checker"));
        }

        [Fact]
        public void Delete_AsksFirst_ThenShowsTheNeighbouringBill()
        {
            Open();
            Click("SaveButton");
            Key(Keys.F5);
            Click("SaveButton");
            // Answering No keeps bill 2. Each confirmed delete then shows the previous bill, and
            // deleting the last one leaves an empty code with nothing to page to.
            Assert.Equal(new[] { "是否删除当前单据？" }, Click("DelButton", "No"));
            Assert.Equal(Code(2), Text("CreditCode"));
            Click("DelButton");
            Assert.Equal(Code(1), Text("CreditCode"));
            Click("DelButton");
            Assert.Equal("", Text("CreditCode"));
            Assert.False(Bill.HeadPage());
        }

        [Fact]
        public void Quit_AbandonsTheEdit()
        {
            Open();
            Edit(1, "Quantity", "4");
            Click("SaveButton");
            Click("UpdateButton");
            Edit(1, "Quantity", "9");
            Click("QuitButton");
            // Quit in Modify drops the unsaved 9, so the stored quantity 4 is shown again.
            Assert.Equal(4m, Cell(1, "Quantity"));
            Assert.Equal((int)OperationStateStatus.View, Bill.OperationState);
        }

        [Fact]
        public void Paging_MovesThroughTheSavedBills_AndFallsBackAtTheEnds()
        {
            Open();
            Click("SaveButton");
            for (int i = 0; i < 2; i++)
            {
                Click("AddButton");
                Click("SaveButton");
            }
            // With bills 1 to 3 stored, Top at the first bill and Down at the last leave the shown
            // bill unchanged instead of failing.
            Click("HeadRowButton");
            Assert.Equal(Code(1), Text("CreditCode"));
            Click("TopRowButton");
            Assert.Equal(Code(1), Text("CreditCode"));
            Click("DownRowButton");
            Assert.Equal(Code(2), Text("CreditCode"));
            Click("EndRowButton");
            Assert.Equal(Code(3), Text("CreditCode"));
            Click("DownRowButton");
            Assert.Equal(Code(3), Text("CreditCode"));
            Click("TopRowButton");
            Assert.Equal(Code(2), Text("CreditCode"));
        }

        [Fact]
        public void Exit_ClosesTheForm()
        {
            Open();
            Click("ExitButton");
            Assert.True(Bill.IsDisposed);
        }
    }
}
