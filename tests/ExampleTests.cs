using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QuanoTroExample;
using Xunit;

namespace QuanoTro.Tests
{
    public class ExampleTests
    {
        [Fact]
        public void Example_ShowsTheLicence_AndPrintsWithTheDemoWatermark()
        {
            // Empty arguments leave the checker uninitialized. The status box shows only that
            // message, and printing carries the DEMO watermark.
            var form = new ExampleForm("", "");
            form.Show();
            try
            {
                Assert.Equal("License system is not initialized.", form.Controls.OfType<TextBox>().Single().Text);
                Button print = form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Print");
                string pdf = PrintingTests.printToPdf(() => print.PerformClick());
                Assert.Contains("DEMO", PrintingTests.run("pdftotext", pdf + " -"));
            }
            finally
            {
                form.Close();
            }
            // The form's FormClosed handler released the printer.
            Assert.False(printer.init);

            // A licence file in the program's folder, signed by no one, adds its holder's data.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user.ELKey");
            File.WriteAllText(file, "{ \"programUID\": \"APP\", \"userName\": \"Jan\" }");
            try
            {
                // A non-empty key lets the checker load the file. The signature still fails, yet
                // the holder's data is listed because the licence is loaded.
                using (var licensed = new ExampleForm("APP", "a2V5"))
                    Assert.Contains("Name : Jan", licensed.Controls.OfType<TextBox>().Single().Text);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
