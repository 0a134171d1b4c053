/*
 * Tests unit conversion and numeric text entry. They check length and temperature conversion in
 * both directions, and keystroke and clipboard handling in NumTextBox. They also check that letter
 * revisions in component versions parse under a non-invariant culture, and that UnitNumTextBox
 * redraws its text when its converter's unit system changes. Tests fix the thread culture to
 * invariant so the decimal points in expected strings match, and the version test sets a German
 * culture itself.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Telvovel.XBF.UI.Controls;
using Telvovel.XBF.Units;
using Unit32;
using Xunit;

namespace Telvovel.Units.Tests
{
    public class UnitsTests
    {
        public UnitsTests()
        {
            // xUnit builds a new instance for each test, so every test starts from the invariant
            // culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void UnitConverter_ConvertsLengthAndTemperatureBothWays()
        {
            // The English format is the fourth argument and the metric format the fifth: metric
            // multiplies 1 inch by 25.4 and formats with "0.00", English keeps 1 and uses "0.0".
            Assert.Equal("25.40", UnitConverter.ConvertValueToText(1, UnitOfMeasure.nMETRIC, UnitCnv.INCH_TO_MM, "0.0", "0.00"));
            Assert.Equal("1.0", UnitConverter.ConvertValueToText(1, UnitOfMeasure.nENGLISH, UnitCnv.INCH_TO_MM, "0.0", "0.00"));
            // 212 °F becomes 100 °C; no English format is needed because metric output is
            // requested.
            Assert.Equal("100", UnitConverter.ConvertValueToText(212, UnitOfMeasure.nMETRIC, UnitCnv.F_TO_C, null, "0"));

            var units = new clsUnits { CurrentUnitOfMeasure = UnitOfMeasure.nMETRIC };
            // CnvFromDevice runs the other way, from metric to English: 25.4 mm gives 1 inch and
            // 100 °C gives 100 × 9/5 + 32 = 212 °F, compared to nine decimal places.
            Assert.Equal(1.0, units.CnvFromDevice(25.4, UnitCnv.INCH_TO_MM), 9);
            Assert.Equal(212.0, units.CnvFromDevice(100, UnitCnv.F_TO_C), 9);
        }

        /// <summary>
        /// Exposes the protected key handlers: Type is true when OnKeyPress leaves the character
        /// unhandled, and Key returns ProcessCmdKey's result for a default Message.
        /// </summary>
        private class TypedNumTextBox : NumTextBox
        {
            public bool Type(char c)
            {
                var e = new KeyPressEventArgs(c);
                OnKeyPress(e);
                return !e.Handled;
            }

            public bool Key(Keys keys)
            {
                var msg = new Message();
                return ProcessCmdKey(ref msg, keys);
            }
        }

        [Fact]
        public void NumTextBox_ClipboardKeys()
        {
            // The box sits on a shown form so that it can take focus.
            var form = new Form();
            var box = new TypedNumTextBox();
            form.Controls.Add(box);
            form.Show();
            box.Focus();
            Assert.True(box.Focused);
            box.Text = "";
            Assert.True(box.Type('5'));

            box.Text = "42";
            box.SelectionLength = 0;
            // Ctrl+C is reported as handled even with nothing selected.
            Assert.True(box.Key(Keys.C | Keys.Control));

            Clipboard.SetText("7");
            box.ReadOnly = true;
            box.SelectAll();
            // The read-only box still reports Ctrl+V as handled, yet the selected "42" is not
            // replaced by the clipboard's "7".
            Assert.True(box.Key(Keys.V | Keys.Control));
            Assert.Equal("42", box.Text);
            form.Close();
        }

        [Fact]
        public void NumTextBox_ParsesNumberAndRefusesBadEntry()
        {
            var box = new TypedNumTextBox { AllowNegative = false, AllowDecimal = false };
            box.Text = "42";
            Assert.Equal(42m, box.Value);

            Assert.True(box.Type('7'));
            // With negatives and decimals off, only the digit is accepted; the letter, '.' and '-'
            // are refused, and unparsable text reads as 0.
            Assert.False(box.Type('x'));
            Assert.False(box.Type('.'));
            Assert.False(box.Type('-'));

            box.Text = "abc";
            Assert.Equal(0m, box.Value);
        }

        [Fact]
        public void XBComponentVersion_ReadsLetterRevisionInAnyCulture()
        {
            // German culture uses a comma as its decimal separator, yet "2.3b" must still give
            // major version 2.3 and an upper-cased revision "B".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var version = new Telvovel.XBF.XBComponentVersion("2.3b");
            Assert.Equal((2.3, 0, "B"), (version.MajorVersion, version.MinorVersion, version.MinorRevision));
            Assert.True(new Telvovel.XBF.XBComponentVersion("2.3a") < version);
        }

        [Fact]
        public void UnitNumTextBox_ShowsConvertedValueWhenUnitSystemChanges()
        {
            // The text "3.048" is taken as metres and Value holds 10 feet; swapping in an English
            // converter redraws the text as "10.0" with FormatEnglish while Value stays 10.
            var box = new UnitNumTextBox { UnitType = UnitCnv.FT_TO_M, FormatEnglish = "0.0", FormatMetric = "0.000" };
            box.Text = "3.048";
            Assert.Equal(10m, box.Value);
            Assert.Equal("3.048", box.Text);

            box.UnitConverter = new clsUnits { CurrentUnitOfMeasure = UnitOfMeasure.nENGLISH };
            Assert.Equal("10.0", box.Text);
            Assert.Equal(10m, box.Value);
        }
    }
}
