/*
 * Numeric TextBox that edits a decimal Value in place. OnKeyDown, OnKeyPress and the clipboard
 * handlers rewrite base.Text one character at a time: the sign can only be toggled at the front, a
 * second separator is refused, and "0" takes the place of emptied text. OnTextChanged parses every
 * change back into Value through convertTextToValue. updateTextFromValue writes Value out through
 * convertValueToText and sets _lockValue so that its own write is not parsed back. While focused
 * the box shows the raw value; on losing focus it is reparsed and shown with FormatString. Both
 * conversions are virtual so a subclass can change how text and value map.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

#endregion

namespace Telvovel.XBF.UI.Controls
{
    [ToolboxBitmap(typeof (TextBox))]
    [ToolboxItem(true)]
    public class NumTextBox : TextBox
    {
        private const int _MaxDecimalLength = 10;
        /// <summary>
        /// Upper bound on text length used by OnKeyPress: once the text holds 27 characters, only
        /// the negative sign key is still accepted.
        /// </summary>
        private const int _MaxValueLength = 27;

        #region Win32 Constants

        /// <summary>
        /// Windows message ids: WM_CHAR is what sendCharKey builds to replay pasted characters, and
        /// the other four are intercepted in WndProc so that clipboard edits go through this
        /// class's deletion rules.
        /// </summary>
        private const int WM_CHAR = 0x102;
        private const int WM_CUT = 0x300;
        private const int WM_COPY = 0x301;
        private const int WM_PASTE = 0x302;
        private const int WM_CLEAR = 0x303;

        #endregion

        /// <summary>
        /// Set through UpdateValueOnTextChange.
        /// </summary>
        private bool _updateValueOnTextChange;

        private bool _allowDecimal = true;
        private bool _allowNegative = true;
        /// <summary>
        /// Defaults that the constructor replaces with the current culture's characters; key
        /// handling compares single chars against these.
        /// </summary>
        private char _decimalSeparator = '.';
        private char _negativeSign = '-';
        private string _formatString = "";
        /// <summary>
        /// Backing field for Value; OnTextChanged and the Text setter write it directly through
        /// updateValueFromText, which raises ValueChanged itself.
        /// </summary>
        protected decimal _value;
        /// <summary>
        /// Guard shared by updateTextFromValue and updateValueFromText: while true, text changes
        /// are not parsed back into _value.
        /// </summary>
        protected bool _lockValue;

        public NumTextBox()
        {
            base.Multiline = false;
            base.TextAlign = HorizontalAlignment.Right;
            var nfi = CultureInfo.CurrentCulture.NumberFormat;
            // Only the first character of each culture string is kept, because OnKeyPress and
            // deleteText match single key chars and single positions.
            _decimalSeparator = nfi.NumberDecimalSeparator[0];
            _negativeSign = nfi.NegativeSign[0];
            // Shows the initial value 0 as "0", so the Text[0] reads in OnKeyPress have a
            // character to look at from the start.
            updateTextFromValue();
        }

        // hide TextBox properties that are not meaningful for this class

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
         DefaultValue(typeof (HorizontalAlignment), "Right")]
        public new HorizontalAlignment TextAlign
        {
            // These redeclarations expose only getters, so code that holds the control as
            // NumTextBox cannot set them; the constructor fixes Multiline and TextAlign through
            // base instead.
            get
            {
                return base.TextAlign;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new string[] Lines
        {
            get
            {
                return base.Lines;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ImeMode ImeMode
        {
            get
            {
                return base.ImeMode;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new char PasswordChar
        {
            get
            {
                return base.PasswordChar;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool UseSystemPasswordChar
        {
            get
            {
                return base.UseSystemPasswordChar;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new bool Multiline
        {
            get
            {
                return base.Multiline;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new AutoCompleteStringCollection AutoCompleteCustomSource
        {
            get
            {
                return base.AutoCompleteCustomSource;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new AutoCompleteMode AutoCompleteMode
        {
            get
            {
                return base.AutoCompleteMode;
            }
            // Unlike the other hidden properties, AutoCompleteMode keeps a setter that passes
            // straight to the base TextBox.
            set
            {
                base.AutoCompleteMode = value;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new AutoCompleteSource AutoCompleteSource
        {
            get
            {
                return base.AutoCompleteSource;
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new CharacterCasing CharacterCasing
        {
            get
            {
                return base.CharacterCasing;
            }
        }

        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // While focused the text is taken as given, and Value follows through
                // OnTextChanged; an empty text becomes "0", as the editing code needs one
                // character.
                if (Focused)
                {
                    base.Text = String.IsNullOrEmpty(value) ? "0" : value;
                    return;
                }

                // When not focused, the given text is parsed into Value and then redrawn in
                // display form. An empty value makes updateValueFromText fall back to the current
                // Text, so the box only reformats what it already shows.
                updateValueFromText(value);
                updateTextFromValue();
            }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override int MaxLength
        {
            get
            {
                // Get-only here; the length cap that applies while typing is _MaxValueLength in
                // OnKeyPress.
                return base.MaxLength;
            }
        }

        [Category("Behavior")]
        [Description("Number can contain decimal portion or is an integer.")]
        [DefaultValue(true)]
        public bool AllowDecimal
        {
            get
            {
                return _allowDecimal;
            }
            set
            {
                _allowDecimal = value;
            }
        }

        [Category("Behavior")]
        [Description("Number can be negative or not.")]
        [DefaultValue(true)]
        public bool AllowNegative
        {
            get
            {
                return _allowNegative;
            }
            set
            {
                if (_allowNegative != value)
                {
                    _allowNegative = value;
                }
            }
        }

        [Category("Appearance")]
        [Description("Format string to format the display of the number when the control does not have focus")]
        [DefaultValue("")]
        public virtual string FormatString
        {
            get
            {
                return _formatString;
            }
            set
            {
                _formatString = value;
                updateTextFromValue();
            }
        }

        [Category("Behavior")]
        [Description(
            "Determines whether any text change will update the Value property.  If set to false, Value updates when control loses focus."
            )]
        [DefaultValue(false)]
        public bool UpdateValueOnTextChange
        {
            get
            {
                return _updateValueOnTextChange;
            }
            set
            {
                _updateValueOnTextChange = value;
            }
        }

        [Category("Data")]
        [Description("Get decimal value of textbox.")]
        [DefaultValue(0)]
        public decimal Value
        {
            get
            {
                return _value;
            }
            set
            {
                // An equal value does nothing, so ValueChanged fires only on a real change, after
                // the text has already been rewritten.
                if (_value != value)
                {
                    _value = value;
                    updateTextFromValue();
                    onValueChanged(new EventArgs());
                }
            }
        }

        [Category("Data")]
        [Description("Get value of the control as a Double.")]
        [Browsable(false)]
        public double ValueAsDouble
        {
            get
            {
                try
                {
                    // On OverflowException the getter returns 0.
                    return Convert.ToDouble(_value);
                }
                catch (OverflowException)
                {
                    return 0;
                }
            }
        }

        [Category("Data")]
        [Description("Get value of the control rounded to the nearest integer.")]
        [Browsable(false)]
        public int ValueAsInt
        {
            get
            {
                try
                {
                    // Convert.ToInt32 on a decimal rounds to the nearest integer and, at exactly
                    // .5, to the even one: 2.5 gives 2 and 3.5 gives 4. A value outside the int
                    // range gives 0 instead of throwing.
                    return Convert.ToInt32(_value);
                }
                catch (OverflowException)
                {
                    return 0;
                }
            }
        }

        public event EventHandler<EventArgs> ValueChanged;


        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Replaces any formatted display with the plain ToString form for editing, then
            // selects it all. Typing 7 then clears the selection to "0", the "0" branch of
            // OnKeyPress selects that zero, and the result is "7".
            updateTextFromValue();
            SelectAll();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!ReadOnly)
            {
                // Delete and Backspace are applied entirely here, either by clearing the selection
                // or by deleteText. SuppressKeyPress stops the base TextBox from deleting a second
                // time.
                if (e.KeyData == Keys.Delete || e.KeyData == Keys.Back)
                {
                    if (SelectionLength > 0)
                    {
                        clearSelection();
                    }
                    else
                    {
                        deleteText(e.KeyData);
                    }
                    e.SuppressKeyPress = true;
                }
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);

            if (ReadOnly)
            {
                return;
            }

            //allow cut, copy, paste operations via control key combos
            if (e.KeyChar == '\r' || e.KeyChar == 3 || e.KeyChar == 22 || e.KeyChar == 24)
            {
                // Enter and the Ctrl+C, Ctrl+V and Ctrl+X control characters are left unhandled,
                // so the base TextBox and ProcessCmdKey still receive them.
                return;
            }

            if (!_allowDecimal && e.KeyChar == _decimalSeparator)
            {
                // no decimals allowed
                e.Handled = true;
                return;
            }
            // The sign is blocked only while the text has none; when AllowNegative is false and a
            // sign is already present, the key still passes and removes it.
            if (!_allowNegative && e.KeyChar == _negativeSign && Text.IndexOf(_negativeSign) < 0)
            {
                // no negative numbers allowed
                e.Handled = true;
                return;
            }

            if (!Char.IsDigit(e.KeyChar) && e.KeyChar != _negativeSign && e.KeyChar != _decimalSeparator)
            {
                e.Handled = true;
                return;
            }


            // The sign is exempt from the length cap so that a full-length number can still be
            // negated or made positive.
            if (Text.Length >= _MaxValueLength && e.KeyChar != _negativeSign)
            {
                e.Handled = true;
                return;
            }

            #region clear selection

            // Digits remove the selection first, so the typed digit takes its place; the sign and
            // the separator leave the selection alone because they do not insert at the caret.
            if (e.KeyChar != _negativeSign && e.KeyChar != _decimalSeparator)
            {
                clearSelection();
            }

            #endregion

            // Reads the first character, which relies on the box holding at least one character;
            // the focused Text setter, clearSelection and deleteText write "0" rather than leave
            // it empty.
            var negativeMode = Text[0] == _negativeSign ? true : false;
            int selectionStart, selectionLength;

            #region negative sign

            // handle negative separator
            if (e.KeyChar == _negativeSign)
            {
                // get selection start & length
                selectionStart = SelectionStart;
                selectionLength = SelectionLength;
                // if negative exists, remove it, otherwise add one
                if (!negativeMode)
                {
                    // Toggling the sign shifts every later character by one, so the caret moves
                    // with them and stays on the same digit. For example, "-12" with the caret at
                    // 2 becomes "12" with the caret at 1.
                    base.Text = _negativeSign + Text;

                    SelectionStart = selectionStart + 1; // selectionStart was changed after the Text modification
                    SelectionLength = selectionLength;
                }
                else
                {
                    base.Text = Text.Substring(1, Text.Length - 1);
                    if (selectionStart >= 1)
                    {
                        SelectionStart = selectionStart - 1;
                    }
                    else
                    {
                        SelectionStart = 0;
                    }
                    SelectionLength = selectionLength;
                }
                e.Handled = true;
                return;
            }

            #endregion

            #region decimal

            // Holds the position just after the separator, or 0 when there is none; for "12.5"
            // IndexOf gives 2 and this holds 3.
            var indexOfDecimal = Text.IndexOf(_decimalSeparator) + 1; // relative position

            // A second separator is not inserted; the caret jumps to just after the existing one
            // instead.
            if (e.KeyChar == _decimalSeparator && indexOfDecimal > 0)
            {
                SelectionStart = indexOfDecimal;
                SelectionLength = 0;
                e.Handled = true;
                return;
            }

            #endregion

            #region negativeMode with selection start at 0

            // when text contains -0, with start==0 & the next key pressed is not -, force start=1
            if (negativeMode && SelectionStart == 0)
            {
                // The caret is kept after the sign so that a digit is never inserted in front of
                // it.
                SelectionStart = 1;
            }

            #endregion

            #region single-digit values starting at 0 or -0

            #region *+0

            // On a lone "0", a typed separator goes after the zero to give "0.", while a digit
            // selects the zero so it is replaced: typing 7 gives "7", not "07".
            if (Text == "0")
            {
                // if 0.??? & pressing .
                if (e.KeyChar == _decimalSeparator)
                {
                    SelectionStart = 1;
                }

                    // if 0 + new text -> 0
                else
                {
                    SelectionStart = 0;
                    SelectionLength = 1;
                }
            }

            #endregion

            #region *+-0

            else if (Text == _negativeSign + "0")
            {
                if (e.KeyChar == _decimalSeparator)
                {
                    // Same as the "0" case shifted past the sign: a separator goes after "-0", and
                    // a digit replaces the 0 to give, for example, "-7".
                    SelectionStart = 2;
                }


                    // if -0 + new text -> -0
                else
                {
                    SelectionStart = 1;
                    SelectionLength = 1;
                }
            }

            #endregion

            #endregion

            // Nothing below marks the key as handled, so the base TextBox inserts the digit or
            // separator at whatever selection was set above.
            if (_allowDecimal)
            {
                #region 0*.*

                // With a single leading zero before the separator, such as "0.25", a digit typed
                // at position 0 or 1 replaces that zero and gives "3.25" rather than "30.25".
                if (Text[0] == '0' && indexOfDecimal == 2 && SelectionStart <= 1)
                {
                    // can't replace the first 0 unless we're past the decimal
                    SelectionStart = 0;
                    SelectionLength = 1;
                }

                    #endregion

                #region -0*.*

                else if (Text.Length >= 2 && Text.Substring(0, 2) == _negativeSign + "0" && indexOfDecimal == 3
                         && SelectionStart <= 2)
                {
                    // can't replace the -0 unless we're past the decimal
                    SelectionStart = 1;
                    SelectionLength = 1;
                }
                #endregion
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // Parses the edited text one more time and then redraws it with FormatString, now that
            // Focused is false.
            updateValueFromText();
            updateTextFromValue();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            // Passing null makes updateValueFromText read the current Text. While
            // updateTextFromValue holds _lockValue, this call returns without parsing.
            updateValueFromText(null);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+V is replayed one character at a time through sendCharKey, so each character is
            // filtered by OnKeyPress like a typed key. Returning true keeps the base TextBox from
            // pasting the raw text as well.
            if (keyData == (Keys.V | Keys.Control))
            {
                clearSelection();
                var s = Clipboard.GetText();
                for (var i = 0; i < s.Length; i++)
                {
                    sendCharKey(s[i]);
                }
                return true;
            }
            if (keyData == (Keys.C | Keys.Control))
            {
                // The clipboard takes no empty text, so nothing selected copies nothing.
                if (SelectionLength > 0)
                    Clipboard.SetText(SelectedText);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_PASTE)
            {
                clearSelection();
                // As with Ctrl+V, each character is sent to this box alone and passes OnKeyPress.
                var s = Clipboard.GetText();
                for (var i = 0; i < s.Length; i++)
                {
                    sendCharKey(s[i]);
                }
                // Each replayed character already raises TextChanged. Calling base.OnTextChanged
                // skips this class's override, so this extra call raises the event without
                // reparsing Value.
                base.OnTextChanged(EventArgs.Empty);
            }
            else if (m.Msg == WM_COPY)
            {
                if (SelectionLength > 0)
                    Clipboard.SetText(SelectedText);
            }
            else if (m.Msg == WM_CUT)
            {
                if (SelectionLength > 0)
                    Clipboard.SetText(SelectedText);
                // Cut copies first and then removes the selection with the same zero-keeping rules
                // as Delete.
                clearSelection();
                base.OnTextChanged(EventArgs.Empty);
            }
            else if (m.Msg == WM_CLEAR)
            {
                clearSelection();
                base.OnTextChanged(EventArgs.Empty);
            }
            else
            {
                // All other messages, including the WM_CHAR built by sendCharKey, take the normal
                // TextBox path.
                base.WndProc(ref m);
            }
        }

        private void clearSelection()
        {
            // A read-only box keeps its text.
            if (ReadOnly || SelectionLength == 0) return;
            // A full selection becomes "0", so the box is never left empty.
            if (SelectedText.Length == Text.Length)
            {
                // if all selected, replace entire text with 0
                base.Text = 0.ToString();
            }
            else
            {
                // record selection
                var textLength = SelectedText.Length;
                // set cursor position to first character after selection
                SelectionStart += textLength;
                // The caret is put at the end of the selection, and one Backspace per selected
                // character is applied through deleteText so its zero-keeping rules hold. For
                // example, selecting the "5" in "5.2" ends as "0.2".
                SelectionLength = 0;
                // delete backwards
                for (var i = 1; i <= textLength; i++)
                {
                    deleteText(Keys.Back);
                }
            }
        }

        private void deleteText(Keys key)
        {
            var start = SelectionStart;
            if (key == Keys.Delete)
            {
                // Delete is turned into "remove the character before start" by moving one position
                // right, so both keys share the removal code below.
                start++;
                if (start > Text.Length) return;
            }
            else
            {
                if (start == 0) return;
            }
            if (start == 0 || start > Text.Length) return;

            var indexOfDecimal = Text.IndexOf(_decimalSeparator);
            // Unlike OnKeyPress, which checks only the first character, this looks for the sign
            // anywhere in the text.
            var negativeMode = Text.IndexOf(_negativeSign) >= 0 ? true : false;

            // After the separator a character is removed plainly; fractional digits need no
            // placeholder.
            if (start > indexOfDecimal && indexOfDecimal >= 0)
            {
                base.Text = Text.Substring(0, start - 1) + Text.Substring(start, Text.Length - start);
                SelectionStart = start - 1;
                return;
            }
            if (start == 1)
            {
                // Removing the sign itself: a lone "-" becomes "0", "-.5" becomes "0.5", and
                // otherwise the sign is simply dropped.
                if (negativeMode)
                {
                    if (Text.Length == 1)
                    {
                        base.Text = "0";
                    }
                    else if (indexOfDecimal == 1)
                    {
                        base.Text = "0" + Text.Substring(1, Text.Length - 1);
                    }
                    else
                    {
                        base.Text = Text.Substring(1, Text.Length - 1);
                    }
                    SelectionStart = 0;
                    return;
                }
            }
            if (start == 1)
            {
                // Removing the only digit in front of the separator, or the only character, leaves
                // a zero in its place: "5.25" becomes "0.25" with the caret at 1.
                if (indexOfDecimal == 1 || Text.Length == 1)
                {
                    base.Text = "0" + Text.Substring(1, Text.Length - 1);
                    SelectionStart = 1;
                    return;
                }
            }
            if (negativeMode)
            {
                // The signed form of the rule above: "-5" becomes "-0" and "-5.2" becomes "-0.2",
                // with the caret kept after the sign.
                if (start == 2 && Text.Length == 2)
                {
                    base.Text = _negativeSign + "0";
                    SelectionStart = 1;
                    return;
                }
                if (start == 2 && indexOfDecimal == 2)
                {
                    base.Text = _negativeSign + "0" + Text.Substring(2, Text.Length - 2);
                    SelectionStart = 1;
                    return;
                }
            }
            // General case: the character before start is removed and the caret moves back one
            // place.
            base.Text = Text.Substring(0, start - 1) + Text.Substring(start, Text.Length - start);
            SelectionStart = start - 1;
        }

        private void sendCharKey(char c)
        {
            var m = new Message();
            m.HWnd = Handle;
            m.Msg = WM_CHAR;
            m.WParam = (IntPtr) c;
            m.LParam = IntPtr.Zero;
            // The message goes straight to base.WndProc and not to this class's WndProc. WinForms
            // raises OnKeyPress for WM_CHAR, so pasted characters are filtered as if typed.
            base.WndProc(ref m);
        }

        protected virtual decimal convertTextToValue(string text)
        {
            decimal v;
            // When parsing fails, TryParse sets v to 0, so text such as "-" or "." maps to 0.
            // Parsing uses the current culture, the same one the constructor took its separators
            // from.
            decimal.TryParse(text, out v);
            return v;
        }

        protected virtual string convertValueToText(decimal value, string formatString = null)
        {
            if (formatString == null)
            {
                // With no format string, the value is written in the decimal's ToString form,
                // which keeps its trailing zeros, as used while editing.
                return value.ToString();
            }
            return value.ToString(formatString);
        }

        protected void updateTextFromValue()
        {
            // Set before writing base.Text so the OnTextChanged that follows does not parse the
            // display back into Value. Without it, a format string that drops digits would change
            // Value. The finally block releases the guard even if conversion throws.
            _lockValue = true;
            try
            {
                if (Focused)
                {
                    base.Text = convertValueToText(Value);
                }
                else
                {
                    // FormatString is virtual; a subclass may return a different string here than
                    // the one the setter stored.
                    if (FormatString.Length > 0)
                    {
                        base.Text = convertValueToText(Value, FormatString);
                    }
                    else
                    {
                        base.Text = convertValueToText(Value);
                    }
                }
            }
            finally
            {
                _lockValue = false;
            }
        }

        protected void updateValueFromText(string newText = null)
        {
            if (_lockValue)
            {
                return;
            }

            // Both null and "" fall back to the box's current Text.
            if (String.IsNullOrEmpty(newText))
            {
                newText = Text;
            }

            var tempValue = convertTextToValue(newText);
            // ValueChanged is raised only when the parsed value differs from the stored one, so
            // retyping the same number stays quiet.
            if (_value != tempValue)
            {
                _value = tempValue;
                onValueChanged(new EventArgs());
            }
        }

        protected virtual void onValueChanged(EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }
    }
}
