using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuanoTro.Tests
{
    // Needs an X display (xvfb-run) and, for the print job, the CUPS-PDF queue named PDF.
    public class PrintingTests
    {
        /// <summary>
        /// Fixed dates keep the printed text the same from run to run.
        /// </summary>
        private static DataGridView grid(int rows)
        {
            var g = new DataGridView { AllowUserToAddRows = false };
            g.Columns.Add("name", "Name");
            g.Columns.Add("when", "When");
            g.Columns.Add(new DataGridViewCheckBoxColumn { Name = "paid", HeaderText = "Paid" });
            for (int i = 0; i < rows; i++)
                g.Rows.Add("Row " + i, new DateTime(2026, 1, 1).AddDays(i), i % 2 == 0);
            return g;
        }

        internal static string run(string file, string args)
        {
            // Redirecting output requires UseShellExecute off. Reading all output before
            // WaitForExit keeps a full pipe from stalling the child.
            using (var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true, UseShellExecute = false }))
            {
                string text = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return text;
            }
        }

        // Prints through the PDF queue and gives the file it writes, once pdfinfo can read it.
        internal static string printToPdf(Action print)
        {
            string outDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            // The default flag is cleared first so the stored name takes effect. Both values land
            // in the shared settings file.
            printer.drukarka_default = false;
            printer.drukarka_nazwa = "PDF";
            Directory.CreateDirectory(outDir);
            // Files already present are excluded, so only this job's output is picked up.
            string[] before = Directory.GetFiles(outDir);

            print();

            // cups-pdf writes the file some time after the job is queued.
            for (int i = 0; i < 120; i++)
            {
                Thread.Sleep(500);
                string pdf = Directory.GetFiles(outDir, "*.pdf").Except(before).FirstOrDefault();
                // A file that is still being written gives no page count, so the loop waits for
                // one.
                if (pdf != null && run("pdfinfo", pdf).Contains("Pages:"))
                    return pdf;
            }
            throw new TimeoutException("The PDF queue wrote no file.");
        }

        [Fact]
        public void Print_WritesEveryPageToThePrinter()
        {
            // A random suffix ties the title found in the PDF to this run.
            string title = "Report " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var g = grid(100);
            var font = new Font("Arial", 10);

            string pdf = printToPdf(() => printer.print(false, false, title, ref g, font, false, true, true));

            // With the stored page settings, 100 rows at Arial 10 fill three pages.
            Assert.Matches(@"Pages:\s+3\n", run("pdfinfo", pdf));
            string text = run("pdftotext", pdf + " -");
            Assert.Contains(title, text);
            Assert.Contains("Page 1 of 3", text);
            Assert.Contains("DEMO", text);
            // Every page is drawn at the same scale: the page numbers stand at one height.
            var pageWords = Regex.Matches(run("pdftotext", "-bbox " + pdf + " -"), @"yMin=""([\d.]+)""[^>]*>Page<");
            Assert.Equal(3, pageWords.Count);
            Assert.Single(pageWords.Cast<Match>().Select(m => m.Groups[1].Value).Distinct());

            // Printing again from the preview runs the same document once more, from page 1.
            var document = (PrintDocument)typeof(_do_not_use_directly).GetField("printDocument1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(printer._printer);
            var preview = new PreviewPrintController();
            document.PrintController = preview;
            document.Print();
            // A second run gives three pages again, so the page state must reset before each
            // print.
            Assert.Equal(3, preview.GetPreviewPageInfo().Length);

            // Releasing the printer leaves the caller's font usable.
            printer.Dispose();
            Assert.True(font.GetHeight() > 0);
        }

        [Fact]
        public void Print_CancelInTheProgressWindow_EndsTheJobAfterThePage()
        {
            var g = grid(100);
            // The window handles its events while pages print, so the timer's click gets through.
            using (var click = new System.Windows.Forms.Timer { Interval = 1 })
            {
                // A 1 ms timer presses the first button of the progress window as soon as that
                // window exists.
                click.Tick += (s, e) => Application.OpenForms.OfType<PrintingNow>().FirstOrDefault()?.Controls.OfType<Button>().First().PerformClick();
                click.Start();
                string pdf = printToPdf(() => printer.print(false, false, "Cancelled", ref g, new Font("Arial", 10), true));
                // The job ends after the page being printed, so only page 1 reaches the PDF.
                Assert.Matches(@"Pages:\s+1\n", run("pdfinfo", pdf));
            }
            // Cancelling also closes the progress window.
            Assert.Empty(Application.OpenForms.OfType<PrintingNow>());
        }

        [Fact]
        public void DrawToGraphics_DrawsOnePageIntoTheCallersPage()
        {
            // A fresh object, which has printed nothing yet.
            printer.Dispose();
            // Dispose leaves the printer uninitialized, so Initialize builds it again before
            // _printer is used.
            printer.Initialize();
            using (var bmp = new Bitmap(850, 1100))
            using (var gr = Graphics.FromImage(bmp))
            {
                // The bounds leave 50 px on each side of an 850 × 1100 page, giving 750 × 1000.
                var page = new PrintPageEventArgs(gr, new Rectangle(50, 50, 750, 1000), new Rectangle(0, 0, 850, 1100), new PageSettings());
                // The result mirrors HasMorePages. 100 rows overflow the page, while 5 rows fit.
                Assert.True(printer._printer.DrawToGraphics(grid(100), 0, page, new Font("Arial", 10), 1, 1));
                Assert.True(page.HasMorePages);
                Assert.False(printer._printer.DrawToGraphics(grid(5), 0, page, new Font("Arial", 10), 1, 1));

                var marked = grid(5);
                // A cell holding only a new line forces a break, but only while detectPageBreaks
                // is on. The flag is reset because printer is shared by all tests.
                marked.Rows[1].Cells[0].Value = "\n";
                Assert.False(printer._printer.DrawToGraphics(marked, 0, page, new Font("Arial", 10), 1, 1));
                printer.detectPageBreaks = true;
                try
                {
                    Assert.True(printer._printer.DrawToGraphics(marked, 0, page, new Font("Arial", 10), 1, 1));
                }
                finally
                {
                    printer.detectPageBreaks = false;
                }
            }
        }

        [Fact]
        public void ConfigurePrinter_AppliesTheStoredPageSettings()
        {
            string s = Config.machine(printer.Section);
            // An empty name means the document keeps the system default printer.
            Config.WriteValue(s, "PrinterName", "");
            Config.WriteValue(s, "PageName", "A5");
            // One margin value applies to all four sides.
            Config.WriteValue(s, "marginesy", 50);
            Config.WriteValue(s, "Landscape", true);
            try
            {
                var doc = new PrintDocument();
                printer.configurePrinter(doc);
                // With no printer name stored the document keeps the system's default printer.
                Assert.Equal(printer.GetDefaultPrinterName(), doc.PrinterSettings.PrinterName);
                Assert.Equal("A5", doc.DefaultPageSettings.PaperSize.PaperName);
                Assert.Equal(new Margins(50, 50, 50, 50), doc.DefaultPageSettings.Margins);
                Assert.True(doc.DefaultPageSettings.Landscape);
            }
            finally
            {
                // The shared settings are set back so later tests print on the usual page.
                Config.WriteValue(s, "PageName", "");
                Config.WriteValue(s, "marginesy", 20);
                Config.WriteValue(s, "Landscape", false);
            }
        }
    }
}
