using System;
using System.Drawing;
using System.Windows.Forms;
using QuanoTro;
using RegisterApps.Licenses;

namespace QuanoTroExample
{
    //przykład: licencja z katalogu programu i wydruk siatki
    public class ExampleForm : Form
    {
        private readonly licenseChecker checker;
        private DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
        private readonly Font printFont = new Font("Arial", 10);

        /// <summary>
        /// The licence file is looked for in the program's own folder; empty arguments leave the
        /// checker not initialized.
        /// </summary>
        public ExampleForm(string programUID, string publicKey)
        {
            // The checker looks for the licence file in the program's own folder, which is also
            // where Log and the settings file live.
            checker = new licenseChecker(AppDomain.CurrentDomain.BaseDirectory, programUID, publicKey);
            var texts = new LicenseStatusToString();
            string status = texts.licenseStatusToString(checker.checkLicense());
            if (checker.licencja.licenseLoaded)
                status = status + Environment.NewLine + texts.userDataToString(checker.licencja);
            var licence = new TextBox { Dock = DockStyle.Top, Height = 90, Multiline = true, ReadOnly = true, Text = status };

            grid.Columns.Add("name", "Name");
            grid.Columns.Add("amount", "Amount");
            grid.Columns[1].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            grid.Columns.Add("date", "Date");
            grid.Columns[2].Width = 130;
            grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "paid", HeaderText = "Paid" });
            // Amounts run from 1 × 12.5 = 12.50 to 150 × 12.5 = 1875.00, and every third row is
            // marked paid. This gives the printout several pages to fill.
            for (int i = 1; i <= 150; i++)
                grid.Rows.Add("Item " + i, (i * 12.5m).ToString("0.00"), DateTime.Today.AddDays(-i), i % 3 == 0);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40 };
            // The grid goes by ref, so its field cannot be readonly. demo() runs at each click, so
            // the watermark always follows the latest licence check.
            buttons.Controls.Add(button("Preview", () => printer.print(true, false, Text, ref grid, printFont, false, demo(), true)));
            buttons.Controls.Add(button("Print", () => printer.print(false, false, Text, ref grid, printFont, true, demo(), true)));
            buttons.Controls.Add(button("Print…", () => printer.print(false, true, Text, ref grid, printFont, false, demo(), true)));

            Text = "QuanoTro example";
            ClientSize = new Size(700, 500);
            // Docking is laid out from the last-added control back. The grid is added first so it
            // fills what the top box and bottom buttons leave.
            Controls.Add(grid);
            Controls.Add(licence);
            Controls.Add(buttons);
            // Closing the form releases the shared printer, and the test checks printer.init
            // afterwards.
            FormClosed += (s, e) => printer.Dispose();
        }

        //znak wodny DEMO bez ważnej licencji
        private bool demo()
        {
            // Anything but an exact OK gets the watermark, including an expired licence or a
            // checker that was never initialized.
            return checker.ShortLicenseStatus(checker.checkLicense()) != ShortLicenseStatus.OK;
        }

        private static Button button(string text, Action click)
        {
            var b = new Button { Text = text, AutoSize = true };
            b.Click += (s, e) => click();
            return b;
        }
    }
}
