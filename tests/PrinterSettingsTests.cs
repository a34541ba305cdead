using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

// The tests share one settings file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuanoTro.Tests
{
    public class PrinterSettingsTests
    {
        /// <summary>
        /// This is the same settings file that printer reads and writes.
        /// </summary>
        private static readonly string iniFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "QuanoTro.ini");

        [Fact]
        public void PrinterChoice_IsKeptInTheSettingsFile_AndChoosesTheCurrentPrinter()
        {
            // Setting these properties writes the file at once; the assert reads it straight back.
            printer.drukarka_default = false;
            printer.drukarka_nazwa = "Office";
            Assert.Contains("PrinterName=Office", File.ReadAllText(iniFile));
            Assert.False(printer.drukarka_default);
            Assert.Equal("Office", printer.drukarka_nazwa);
            // With the default turned off, the stored name becomes the current printer.
            Assert.Equal("Office", printer.GetCurrentPrinterName());

            printer.drukarka_default = true;
            // With the default on, the stored name is ignored.
            Assert.Equal(printer.GetDefaultPrinterName(), printer.GetCurrentPrinterName());

            // Text that is not True or False falls back to the default printer.
            Config.WriteValue(Config.machine(printer.Section), "UseDefaultPrinter", "maybe");
            Assert.True(printer.drukarka_default);
        }

        [Fact]
        public void Settings_ReadBackInAnyCulture_AndFallBackToDefaults()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
                // Polish culture uses a decimal comma. Reading back 0.75 shows the value survives
                // the round trip under that culture.
                Config.WriteValue("TEST", "width", 0.75);
                Config.WriteValue("TEST", "count", "many");
                Config.WriteValue("TEST_OTHER", "count", 5);
                Assert.Equal(0.75, Config.ReadDoubleValue("TEST", "width", 1));
                // Text that is not a number gives the supplied default, and so does text that is
                // not a boolean.
                Assert.Equal(7, Config.ReadIntValue("TEST", "count", 7));
                Assert.True(Config.ReadBoolValue("TEST", "count", true));
                // A missing key reads as empty unless a default is given.
                Assert.Equal("", Config.ReadValue("TEST", "none"));
                Assert.Equal("x", Config.ReadValue("TEST", "none", "x"));

                // Overwriting one key leaves the other keys and the other section as they were.
                Config.WriteValue("TEST", "count", 3);
                Assert.Equal(3, Config.ReadIntValue("TEST", "count", 7));
                Assert.Equal(0.75, Config.ReadDoubleValue("TEST", "width", 1));
                Assert.Equal(5, Config.ReadIntValue("TEST_OTHER", "count", 7));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
