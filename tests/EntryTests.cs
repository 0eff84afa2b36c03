/*
 * Checks what the bill fills in by itself: the header of a new bill, the cells that follow from a
 * line's quantity, price or money, their rounding, the repricing when the currency or rate
 * changes, and lines quoted from a contract. The expected figures trace the arithmetic. Money is
 * quantity × price, price is money ÷ quantity, and the standard columns multiply these by the
 * AccRate rate.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.Ft;
using ZENLEREX.Win.Common;

namespace CreditBill.Tests
{
    public class EntryTests : BillTestBase
    {
        [Fact]
        public void Start_OpensANewBillWithItsGeneratedCode()
        {
            // Opening for an unknown operator shows one message and returns null; Answer clicks
            // the message away so the call can return.
            Assert.Contains("操作员不存在！", Answer(() => Assert.Null(Program.Open("nobody"))));
            Open();
            Assert.Equal("01-" + DateTime.Today.ToString("yyyyMM") + "-0001", Text("CreditCode"));
            Assert.Equal("6217000001", Text("CreditMainID"));
            Assert.Equal("系统管理员", Text("MakerName"));
            Assert.True(Button("SaveButton").Enabled);
            Assert.False(Button("AddButton").Enabled);
            Assert.False(Button("CheckButton").Enabled);
        }

        [Fact]
        public void LineEntry_FillsTheDependentCellsAndTotals()
        {
            Open();
            // The rate is set without leaving the box, so only the next grid edit uses it. With
            // the quantity alone, Money stays empty.
            Bill.FindControl("AccRate").Text = "6.5";
            Edit(1, "Quantity", "4");
            Assert.Null(Cell(1, "Money"));
            Edit(1, "Price", "2.5");
            Assert.Equal(10m, Cell(1, "Money"));
            Assert.Equal(16.25m, Cell(1, "PriceStandard"));
            Assert.Equal(65m, Cell(1, "MoneyStandard"));
            // Entering money reprices the line: 100 ÷ 4 = 25, then 25 × 6.5 = 162.5 and 100 × 6.5
            // = 650. With the rate blank, money of 20 still gives a price of 20 ÷ 5 = 4.
            Edit(1, "Money", "100");
            Assert.Equal(25m, Cell(1, "Price"));
            Assert.Equal(162.5m, Cell(1, "PriceStandard"));
            Assert.Equal(650m, Cell(1, "MoneyStandard"));
            Assert.Equal("合计  数量：4  金额：100  本位币金额：650", Totals);
            Bill.FindControl("AccRate").Text = "";
            Edit(1, "Quantity", "5");
            Edit(1, "Price", "2");
            Edit(1, "Money", "20");
            Assert.Equal(4m, Cell(1, "Price"));
        }

        [Fact]
        public void Recalculation_RoundsMoneyToTwoPlacesAndPricesToFour_HalfAwayFromZero()
        {
            Open();
            Bill.FindControl("AccRate").Text = "2";
            Edit(1, "Quantity", "8");
            Edit(1, "Money", "100");
            // Here 100 ÷ 8 = 12.5 and 12.5 × 2 = 25. Then 1 × 0.125 = 0.125 becomes 0.13, and 1 ÷
            // 32 = 0.03125 becomes 0.0313; rounding halves to even would give 0.12 and 0.0312.
            Assert.Equal(12.5m, Cell(1, "Price"));
            Assert.Equal(25m, Cell(1, "PriceStandard"));
            Edit(2, "Quantity", "1");
            Edit(2, "Price", "0.125");
            Assert.Equal(0.13m, Cell(2, "Money"));
            Edit(3, "Quantity", "32");
            Edit(3, "Money", "1");
            Assert.Equal(0.0313m, Cell(3, "Price"));
        }

        [Fact]
        public void PickingACurrency_FillsTheRateRepricesAndLocksTheStandardRateInModify()
        {
            Open();
            Edit(1, "Quantity", "4");
            Edit(1, "Price", "2.5");
            Assert.Equal(10m, Cell(1, "MoneyStandard"));
            // Picking USD fills its rate of 6.5, clears StandardFlag and reprices the standard
            // money from 10 to 65. Once the bill is saved with RMB, Modify keeps the rate box
            // read-only until USD is picked.
            Pick("ForeignCurrCode", "USD");
            Assert.Equal("6.5", Text("AccRate"));
            Assert.Equal("False", Text("StandardFlag"));
            Assert.Equal(65m, Cell(1, "MoneyStandard"));
            Assert.Equal("合计  数量：4  金额：10  本位币金额：65", Totals);
            Pick("ForeignCurrCode", "RMB");
            Click("SaveButton");
            Click("UpdateButton");
            Assert.True(((TextBox)Bill.FindControl("AccRate")).ReadOnly);
            Pick("ForeignCurrCode", "USD");
            Assert.False(((TextBox)Bill.FindControl("AccRate")).ReadOnly);
        }

        [Fact]
        public void TypedRate_RepricesTheLinesWhenTheBoxIsLeft()
        {
            Open();
            Edit(1, "Quantity", "4");
            Edit(1, "Price", "2.3456");
            Pick("ForeignCurrCode", "USD");
            // Leaving the rate box reprices the line: 4 × 2.3456 = 9.3824 rounds to 9.38, 2.3456 ×
            // 2 = 4.6912, and the standard money is 18.76.
            Type("AccRate", "2");
            Assert.Equal(18.76m, Cell(1, "MoneyStandard"));
            Assert.Equal(4.6912m, Cell(1, "PriceStandard"));
            Assert.Equal("合计  数量：4  金额：9.38  本位币金额：18.76", Totals);
        }

        [Fact]
        public void Quote_PutsTheSelectedContractLinesIntoTheBill()
        {
            Open();
            // The quote window is not a message box, so Answer hands it to this callback, which
            // selects its first two lines and presses its confirm button.
            Click("QuoteButton", dialog: d =>
            {
                DataGridView lines = (DataGridView)d.Controls.Find("Grid", false)[0];
                lines.Rows[0].Selected = lines.Rows[1].Selected = true;
                d.Controls.OfType<Button>().Single(b => b.Text == "确定").PerformClick();
            });
            Assert.Equal(2, Grid.AvailabilityDataRows);
            Assert.Equal("02", ((ComboBox)Bill.FindControl("CompanyID")).SelectedValue);
            Assert.Equal("USD", ((ComboBox)Bill.FindControl("ForeignCurrCode")).SelectedValue);
            Assert.Equal("6.5", Text("AccRate"));
            Assert.Equal(650m, Cell(2, "MoneyStandard"));
            Assert.Equal("合计  数量：12  金额：110  本位币金额：715", Totals);
        }
    }
}
