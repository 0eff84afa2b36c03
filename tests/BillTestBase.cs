/*
 * Drives the credit bill form the way a user would, for the test classes built on it. Each
 * instance points the CREDITBILL_DATA environment variable at its own temporary file before any
 * test calls Open, and Dispose closes the form and deletes that file. Toolbar clicks and key
 * presses go through Answer, which watches for modal windows on a timer so message boxes are
 * answered and their text returned instead of blocking the test. Grid rows are numbered as the
 * grid counts them, with row 1 the first data row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ZENLEREX.Client.Ft;
using ZENLEREX.Win.UserControl;

namespace CreditBill.Tests
{
    /// <summary>
    /// Opens the bill as Program does, on a fresh copy of the server stand-in's seed data, and acts as a user would.
    /// </summary>
    public abstract class BillTestBase : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance gives each test its own data file; File.Delete in Dispose
        /// does not fail if the test never wrote it.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        protected Ft_CreditBill Bill;

        protected BillTestBase()
        {
            Environment.SetEnvironmentVariable("CREDITBILL_DATA", data);
        }

        public void Dispose()
        {
            if (Bill != null)
                Bill.Dispose();
            File.Delete(data);
        }

        protected Ft_CreditBill Open(string user = "admin")
        {
            Bill = Program.Open(user);
            Bill.Show();
            return Bill;
        }

        protected GridInput Grid
        {
            get { return (GridInput)Bill.FindControl("Grid"); }
        }

        protected string Text(string name)
        {
            return Bill.FindControl(name).Text;
        }

        protected static void Raise(object target, string method, EventArgs e)
        {
            // Calls a protected On... method by reflection, so the control reacts as if the event
            // came from Windows; a method name that is not found ends in an exception.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });
        }

        protected ToolBarButton Button(string tag)
        {
            return Bill.Controls.OfType<ToolBar>().Single().Buttons.Cast<ToolBarButton>().Single(b => (string)b.Tag == tag);
        }

        /// <summary>Clicks a toolbar button; each message shown meanwhile is answered with answer (or OK) and returned.</summary>
        protected List<string> Click(string tag, string answer = "Yes", Action<Form> dialog = null)
        {
            return Answer(() => Raise(Bill.Controls.OfType<ToolBar>().Single(), "OnButtonClick", new ToolBarButtonClickEventArgs(Button(tag))), answer, dialog);
        }

        protected List<string> Key(Keys key)
        {
            return Answer(() => Raise(Bill, "OnKeyDown", new KeyEventArgs(key)), "OK", null);
        }

        protected static List<string> Answer(Action action, string answer = "OK", Action<Form> dialog = null)
        {
            List<string> messages = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            // A Windows Forms timer ticks on this thread's message loop, and a modal window runs
            // its own loop, so the tick still fires while action is blocked inside the dialog
            // call. seen makes each window handled once, and ToList copies the list because
            // clicking a button closes its window. A form with a private msgbox_text field is read
            // as a message box and answered with the button whose text is answer, else OK; any
            // other modal window goes to dialog.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && seen.Add(f)).ToList())
                    {
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text == null)
                        {
                            dialog(f);
                            continue;
                        }
                        messages.Add((string)text.GetValue(f));
                        f.Controls.OfType<Button>().First(b => b.Text == answer || b.Text == "OK").PerformClick();
                    }
                };
                timer.Start();
                action();
            }
            return messages;
        }

        /// <summary>Types text into a grid cell and ends the edit.</summary>
        protected void Edit(int row, string column, string text)
        {
            DataGridView grid = Grid;
            // Row 1 maps to data row 0, because the header counts as the one fixed row.
            grid.CurrentCell = grid.Rows[row - Grid.Rows.Fixed].Cells[column];
            grid.BeginEdit(false);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        protected decimal? Cell(int row, string column)
        {
            object value = Grid[row, column];
            return value == null ? (decimal?)null : decimal.Parse(value.ToString());
        }

        /// <summary>Types into a header text box and leaves it.</summary>
        protected void Type(string name, string text)
        {
            TextBox box = (TextBox)Bill.FindControl(name);
            box.Text = text;
            // Setting Text in code clears Modified, so it is set afterwards to make the change
            // look typed.
            box.Modified = true;
            Raise(box, "OnLeave", EventArgs.Empty);
        }

        /// <summary>Picks the list row of that value, as the user does.</summary>
        protected void Pick(string name, string value)
        {
            ComboBox box = (ComboBox)Bill.FindControl(name);
            box.SelectedValue = value;
            // Setting SelectedValue in code does not raise SelectionChangeCommitted, which fires
            // only for a user's choice, so it is raised here.
            Raise(box, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        protected string Totals
        {
            get { return Bill.Controls.OfType<Label>().Single().Text; }
        }
    }
}
