/*
 * Edits an IPv4-style address as four separate text boxes taken from the control template, and
 * keeps them in step with the IpAddress dependency property. RefreshIpAddressValue splits incoming
 * property values on dots into the boxes. User edits flow back through TextChanged and LostFocus,
 * which join the four boxes and write IpAddress. Input, paste and key handlers limit each box to a
 * number from 0 to 255 and move focus between boxes. The _currentIpAddress and _skipTextChange
 * fields stop the two directions from feeding each other, and handlers are attached in
 * OnApplyTemplate, removed on Unloaded and attached again on the next Loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velnonor.Ux.Properties;

namespace Velnonor.Ux.Controls
{
    [ExcludeFromCodeCoverage]
    public class IpAddressControl : Control
    {
        public static readonly DependencyProperty IpAddressProperty =
            DependencyProperty.Register("IpAddress", typeof(string), typeof(IpAddressControl), new PropertyMetadata("0.0.0.0"));

        /// <summary>
        /// Starts true and is switched only by SetControlAsInvalid and SetControlAsValid, which
        /// also mark or clear a binding validation error on IpAddress. Both check this value first,
        /// so a value set here from outside decides whether they do anything.
        /// </summary>
        public static readonly DependencyProperty IsIpAddressValidProperty =
            DependencyProperty.Register("IsIpAddressValid", typeof(bool), typeof(IpAddressControl), new PropertyMetadata(true));

        private TextBox _firstTextBox;
        private TextBox _secondTextBox;
        private TextBox _thirdTextBox;
        private TextBox _fourthTextBox;
        /// <summary>
        /// Last dotted value written by the control or parsed from IpAddress. RefreshIpAddressValue
        /// ignores an IpAddress equal to it, so the control's own write-back does not refill the
        /// boxes.
        /// </summary>
        private string _currentIpAddress;
        /// <summary>
        /// True only while RefreshIpAddressValue fills the boxes, so those programmatic Text
        /// changes do not trigger the write-back in TextBoxOnTextChanged.
        /// </summary>
        private bool _skipTextChange;

        public string IpAddress
        {
            get
            {
                return (string)GetValue(IpAddressProperty);
            }

            set
            {
                SetValue(IpAddressProperty, value);
            }
        }

        public bool IsIpAddressValid
        {
            get
            {
                return (bool)GetValue(IsIpAddressValidProperty);
            }

            set
            {
                SetValue(IsIpAddressValidProperty, value);
            }
        }
        
        /// <summary>
        /// Ties the default style to this type; its template must provide TextBox parts named
        /// PART_FirstTextBox through PART_FourthTextBox.
        /// </summary>
        static IpAddressControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IpAddressControl), new FrameworkPropertyMetadata(typeof(IpAddressControl)));
        }

        public IpAddressControl()
        {
            // Only Unloaded is wired here; every other handler waits for the template parts in
            // OnApplyTemplate.
            Unloaded += IpAddressControl_Unloaded;
        }
 
        public override void OnApplyTemplate()
        {
            _firstTextBox = GetTemplateChild("PART_FirstTextBox") as TextBox;
            _secondTextBox = GetTemplateChild("PART_SecondTextBox") as TextBox;
            _thirdTextBox = GetTemplateChild("PART_ThirdTextBox") as TextBox;
            _fourthTextBox = GetTemplateChild("PART_FourthTextBox") as TextBox;
            // With any part missing, the method returns before wiring, before the first refresh
            // and before the base call, leaving the control inert.
            if (_firstTextBox == null || _secondTextBox == null || _thirdTextBox == null || _fourthTextBox == null)
            {
                return;
            }

            _firstTextBox.PreviewTextInput += _firstTextBox_PreviewTextInput;
            _secondTextBox.PreviewTextInput += _firstTextBox_PreviewTextInput;
            _thirdTextBox.PreviewTextInput += _firstTextBox_PreviewTextInput;
            _fourthTextBox.PreviewTextInput += _firstTextBox_PreviewTextInput;

            GotFocus += IpAddressControl_GotFocus;
            _firstTextBox.GotFocus += TextBoxOnGotFocus;
            _secondTextBox.GotFocus += TextBoxOnGotFocus;
            _thirdTextBox.GotFocus += TextBoxOnGotFocus;
            _fourthTextBox.GotFocus += TextBoxOnGotFocus;

            _firstTextBox.PreviewMouseLeftButtonDown += textBox_PreviewMouseLeftButtonDown;
            _secondTextBox.PreviewMouseLeftButtonDown += textBox_PreviewMouseLeftButtonDown;
            _thirdTextBox.PreviewMouseLeftButtonDown += textBox_PreviewMouseLeftButtonDown;
            _fourthTextBox.PreviewMouseLeftButtonDown += textBox_PreviewMouseLeftButtonDown;

            // Key-up auto-advance, Space blocking and period navigation are wired on the first
            // three boxes only, so focus never leaves the fourth box by itself.
            _firstTextBox.PreviewKeyUp += TextBoxOnPreviewKeyUp;
            _secondTextBox.PreviewKeyUp += TextBoxOnPreviewKeyUp;
            _thirdTextBox.PreviewKeyUp += TextBoxOnPreviewKeyUp;

            _firstTextBox.PreviewKeyDown += TextBoxOnPreviewKeyDown;
            _secondTextBox.PreviewKeyDown += TextBoxOnPreviewKeyDown;
            _thirdTextBox.PreviewKeyDown += TextBoxOnPreviewKeyDown;

            DataObject.AddPastingHandler(_firstTextBox, TextBoxOnPreviewTextInput);
            DataObject.AddPastingHandler(_secondTextBox, TextBoxOnPreviewTextInput);
            DataObject.AddPastingHandler(_thirdTextBox, TextBoxOnPreviewTextInput);
            DataObject.AddPastingHandler(_fourthTextBox, TextBoxOnPreviewTextInput);

            _firstTextBox.KeyDown += TextBoxOnKeyDown;
            _secondTextBox.KeyDown += TextBoxOnKeyDown;
            _thirdTextBox.KeyDown += TextBoxOnKeyDown;

            _firstTextBox.LostFocus += TextBoxOnLostFocus;
            _secondTextBox.LostFocus += TextBoxOnLostFocus;
            _thirdTextBox.LostFocus += TextBoxOnLostFocus;
            _fourthTextBox.LostFocus += TextBoxOnLostFocus;

            _firstTextBox.TextChanged += TextBoxOnTextChanged;
            _secondTextBox.TextChanged += TextBoxOnTextChanged;
            _thirdTextBox.TextChanged += TextBoxOnTextChanged;
            _fourthTextBox.TextChanged += TextBoxOnTextChanged;

            // Fills the boxes from the current IpAddress before listening for changes, so the
            // initial value is shown.
            RefreshIpAddressValue();

            // From here on, any change to IpAddress, including the control's own write-back, calls
            // RefreshIpAddressValue.
            DependencyPropertyDescriptor.FromProperty(
                IpAddressProperty,
                typeof(IpAddressControl)).AddValueChanged(this, IpAddressValueChangedHandler);

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Needs the template parts, since it writes to all four boxes without null checks. A null
        /// or empty IpAddress, or one equal to _currentIpAddress, leaves the boxes as they are.
        /// Otherwise each dot-separated token that passes ValidateIfStringHasValidNumber goes into
        /// its box, and a missing or bad token leaves its box empty. For example, "10.0.x" gives
        /// boxes 10, 0, empty, empty, stores "10.0.." and marks the control invalid.
        /// </summary>
        public void RefreshIpAddressValue()
        {
            _skipTextChange = true;
            try
            {
                var ipValue = IpAddress;
                if (string.IsNullOrEmpty(ipValue) || ipValue.Equals(_currentIpAddress))
                {
                    return;
                }

                // Clearing first means a box whose token is rejected shows empty rather than its
                // old text.
                _firstTextBox.Text = string.Empty;
                _secondTextBox.Text = string.Empty;
                _thirdTextBox.Text = string.Empty;
                _fourthTextBox.Text = string.Empty;

                string[] ipValue_Splitted = ipValue.Split('.');
                int ipValue_Tokens = ipValue_Splitted.Count();
                bool isValidIpAddress = false;
                // Rebuilt from the accepted tokens only, always with three dots, so it can differ
                // from IpAddress when a token was dropped.
                _currentIpAddress = string.Empty;
                // Tokens past the fourth, as in "1.2.3.4.5", are ignored.
                if (ipValue_Tokens >= 1 && ValidateIfStringHasValidNumber(ipValue_Splitted[0]))
                {
                    _currentIpAddress += ipValue_Splitted[0];
                    _firstTextBox.Text = ipValue_Splitted[0];
                }
                else
                {
                    // Any missing or rejected token sets this flag, and a set flag leads to
                    // SetControlAsInvalid below.
                    isValidIpAddress = true;
                }

                _currentIpAddress += ".";
                if (ipValue_Tokens >= 2 && ValidateIfStringHasValidNumber(ipValue_Splitted[1]))
                {
                    _currentIpAddress += ipValue_Splitted[1];
                    _secondTextBox.Text = ipValue_Splitted[1];
                }
                else
                {
                    isValidIpAddress = true;
                }

                _currentIpAddress += ".";
                if (ipValue_Tokens >= 3 && ValidateIfStringHasValidNumber(ipValue_Splitted[2]))
                {
                    _currentIpAddress += ipValue_Splitted[2];
                    _thirdTextBox.Text = ipValue_Splitted[2];
                }
                else
                {
                    isValidIpAddress = true;
                }

                _currentIpAddress += ".";
                if (ipValue_Tokens >= 4 && ValidateIfStringHasValidNumber(ipValue_Splitted[3]))
                {
                    _currentIpAddress += ipValue_Splitted[3];
                    _fourthTextBox.Text = ipValue_Splitted[3];
                }
                else
                {
                    isValidIpAddress = true;
                }

                // A fully valid value clears an earlier invalid state.
                if (isValidIpAddress)
                {
                    SetControlAsInvalid();
                }
                else
                {
                    SetControlAsValid();
                }
            }
            finally 
            {
                // Reset in finally, so an early return or an exception cannot leave text-change
                // handling switched off.
                _skipTextChange = false;
            }
        }

        private void IpAddressValueChangedHandler(object sender, EventArgs eventArgs)
        {
           RefreshIpAddressValue();
        }

        /// <summary>
        /// Undoes all the wiring done by OnApplyTemplate, including the IpAddress listener, so a
        /// reload through IpAddressControl_Loaded does not stack a second copy of each handler.
        /// </summary>
        private void IpAddressControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detach only once. The next Loaded adds the handlers again through OnApplyTemplate.
            Unloaded -= IpAddressControl_Unloaded;
            Loaded += IpAddressControl_Loaded;

            // If the template parts were never found, nothing was attached, so only the Loaded
            // swap above is needed.
            if (_firstTextBox == null || _secondTextBox == null || _thirdTextBox == null || _fourthTextBox == null)
            {
                return;
            }
            _firstTextBox.PreviewTextInput -= _firstTextBox_PreviewTextInput;
            _secondTextBox.PreviewTextInput -= _firstTextBox_PreviewTextInput;
            _thirdTextBox.PreviewTextInput -= _firstTextBox_PreviewTextInput;
            _fourthTextBox.PreviewTextInput -= _firstTextBox_PreviewTextInput;

            GotFocus -= IpAddressControl_GotFocus;
            _firstTextBox.GotFocus -= TextBoxOnGotFocus;
            _secondTextBox.GotFocus -= TextBoxOnGotFocus;
            _thirdTextBox.GotFocus -= TextBoxOnGotFocus;
            _fourthTextBox.GotFocus -= TextBoxOnGotFocus;

            _firstTextBox.PreviewMouseLeftButtonDown -= textBox_PreviewMouseLeftButtonDown;
            _secondTextBox.PreviewMouseLeftButtonDown -= textBox_PreviewMouseLeftButtonDown;
            _thirdTextBox.PreviewMouseLeftButtonDown -= textBox_PreviewMouseLeftButtonDown;
            _fourthTextBox.PreviewMouseLeftButtonDown -= textBox_PreviewMouseLeftButtonDown;

            _firstTextBox.PreviewKeyUp -= TextBoxOnPreviewKeyUp;
            _secondTextBox.PreviewKeyUp -= TextBoxOnPreviewKeyUp;
            _thirdTextBox.PreviewKeyUp -= TextBoxOnPreviewKeyUp;

            _firstTextBox.PreviewKeyDown -= TextBoxOnPreviewKeyDown;
            _secondTextBox.PreviewKeyDown -= TextBoxOnPreviewKeyDown;
            _thirdTextBox.PreviewKeyDown -= TextBoxOnPreviewKeyDown;

            DataObject.RemovePastingHandler(_firstTextBox, TextBoxOnPreviewTextInput);
            DataObject.RemovePastingHandler(_secondTextBox, TextBoxOnPreviewTextInput);
            DataObject.RemovePastingHandler(_thirdTextBox, TextBoxOnPreviewTextInput);
            DataObject.RemovePastingHandler(_fourthTextBox, TextBoxOnPreviewTextInput);

            _firstTextBox.KeyDown -= TextBoxOnKeyDown;
            _secondTextBox.KeyDown -= TextBoxOnKeyDown;
            _thirdTextBox.KeyDown -= TextBoxOnKeyDown;

            _firstTextBox.LostFocus -= TextBoxOnLostFocus;
            _secondTextBox.LostFocus -= TextBoxOnLostFocus;
            _thirdTextBox.LostFocus -= TextBoxOnLostFocus;
            _fourthTextBox.LostFocus -= TextBoxOnLostFocus;

            _firstTextBox.TextChanged -= TextBoxOnTextChanged;
            _secondTextBox.TextChanged -= TextBoxOnTextChanged;
            _thirdTextBox.TextChanged -= TextBoxOnTextChanged;
            _fourthTextBox.TextChanged -= TextBoxOnTextChanged;

            DependencyPropertyDescriptor.FromProperty(
                IpAddressProperty,
                typeof(IpAddressControl)).RemoveValueChanged(this, IpAddressValueChangedHandler);
        }

        private void IpAddressControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded again without a new template: wire the same parts as before the unload.
            Loaded -= IpAddressControl_Loaded;
            Unloaded += IpAddressControl_Unloaded;
            // Calling OnApplyTemplate directly looks up the parts again and also refreshes the
            // boxes from IpAddress.
            OnApplyTemplate();
        }

        /// <summary>
        /// Rejects a typed character when the box text it would produce is not a valid octet. The
        /// prospective text removes the selection at CaretIndex and then inserts the input there.
        /// With "25" and the caret at the end, typing "5" gives "255" and is allowed, while typing
        /// "6" gives "256" and is blocked. A typed dot is always blocked here; on the first three
        /// boxes, TextBoxOnKeyDown turns it into moving on.
        /// </summary>
        private void _firstTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Equals(".") || e.Text.Contains(Key.Space.ToString()))
            {
                e.Handled = true;
                return;
            }

            var sentByTextBox = (TextBox)sender;
            string newValue = (string)sentByTextBox.Text.Clone();
            if (sentByTextBox.SelectionLength > 0)
            {
                newValue = newValue.Remove(sentByTextBox.CaretIndex, sentByTextBox.SelectionLength);
            }

            newValue = newValue.Insert(sentByTextBox.CaretIndex, e.Text);
            if (!ValidateIfStringHasValidNumber(newValue))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Accepts decimal text for an integer from 0 to 255 with no spaces and no leading zero
        /// unless the text is just "0". So "0" and "255" pass, while "01", "256" and an empty
        /// string fail.
        /// </summary>
        private bool ValidateIfStringHasValidNumber(string newValue)
        {
            if (newValue.Contains(" ") || (newValue.StartsWith("0") && newValue.Length > 1))
            {
                return false;
            }

            int convertedNewValue;
            if (!int.TryParse(newValue, out convertedNewValue))
            {
                return false;
            }

            return convertedNewValue >= 0 && convertedNewValue <= 255;
        }

        /// <summary>
        /// Sets _currentIpAddress before IpAddress, so the value-changed listener sees an equal
        /// value and RefreshIpAddressValue returns without rewriting the boxes. Empty boxes still
        /// produce their dots, as in "10..1.2".
        /// </summary>
        private void UpdateIpAddressProperty()
        {
            _currentIpAddress = _firstTextBox.Text + "." + _secondTextBox.Text + "." + _thirdTextBox.Text + "." + _fourthTextBox.Text;
            IpAddress = (string)_currentIpAddress.Clone();
        }

        /// <summary>
        /// After a key is released in a box holding three characters with the caret at the end,
        /// focus moves to the next element, so typing "192" jumps on. Tab, Shift and the left and
        /// right arrows are excluded so that moving through or selecting in a full box does not
        /// jump. Any exception is rethrown wrapped with a resource message.
        /// </summary>
        private void TextBoxOnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                var sentndender = (TextBox)sender;
                if (sentndender.Text.Length == 3 && sentndender.CaretIndex == 3 && e.Key != Key.Tab && e.Key != Key.LeftShift && e.Key != Key.RightShift && e.Key != Key.Left && e.Key != Key.Right)
                {
                    MoveToNextControl(sentndender);
                }
            }
            catch (Exception exception)
            {
                throw new Exception(Properties.Resources.IpAddressControl_GeneralError, exception);
            }
        }

        private void TextBoxOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Space is stopped at key-down in the first three boxes.
                if (e.Key == Key.Space)
                {
                    e.Handled = true;
                    return;
                }
            }
            catch (Exception exception)
            {
                throw new Exception(Properties.Resources.IpAddressControl_GeneralError, exception);
            }
        }

        private void TextBoxOnPreviewTextInput(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                var text = e.DataObject.GetData(typeof(string)) as string;
                var textbox = sender as TextBox;
                if (textbox == null || string.IsNullOrEmpty(text))
                {
                    return;
                }

                var value = textbox.Text.Remove(textbox.SelectionStart, textbox.SelectedText.Length);

                if (ValidateIfStringHasValidNumber(value.Insert(textbox.SelectionStart, text)))
                {
                    return;
                }

                e.CancelCommand();

            }
            catch (Exception exception)
            {
                throw new Exception(string.Empty, exception);
            }
        }

        private void TextBoxOnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // A period or numpad decimal moves to the next box only when the current box
                // already has text. In an empty box the key does nothing, since the preview input
                // handler also drops the dot.
                if (((TextBox)sender).Text.Length > 0)
                {
                    if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
                    {

                        MoveToNextControl((TextBox)sender);
                        return;
                    }
                }
            }
            catch (Exception exception)
            {
                throw new Exception(string.Empty, exception);
            }
        }
        /// <summary>
        /// GotFocus is routed, so this also fires for the inner boxes; it redirects to the first
        /// box only when focus landed on the control itself.
        /// </summary>
        private void IpAddressControl_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!_firstTextBox.IsFocused && !_secondTextBox.IsFocused && !_thirdTextBox.IsFocused && !_fourthTextBox.IsFocused)
            {
                _firstTextBox.Focus();
            }
        }

        /// <summary>
        /// Selecting the whole octet on entry lets the next digits replace it, so typing into a
        /// full box like "192" is not blocked as a fourth digit.
        /// </summary>
        private void TextBoxOnGotFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                ((TextBox)e.OriginalSource).SelectAll();
            }
        }

        /// <summary>
        /// Marks the control invalid if any box is empty and valid otherwise, then writes the
        /// joined value to IpAddress; the input filters already enforce each box's range. It is
        /// also reached from TextBoxOnTextChanged, so it runs on every edit, not only when focus
        /// leaves.
        /// </summary>
        private void TextBoxOnLostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_firstTextBox.Text) || string.IsNullOrEmpty(_secondTextBox.Text) ||
               string.IsNullOrEmpty(_thirdTextBox.Text) || string.IsNullOrEmpty(_fourthTextBox.Text))
            {
                SetControlAsInvalid();
            }
            else
            {
                SetControlAsValid();
            }

            UpdateIpAddressProperty();
        }

        private void TextBoxOnTextChanged(object sender, RoutedEventArgs e)
        {
            // During RefreshIpAddressValue the boxes are being filled from IpAddress, and writing
            // them back would overwrite IpAddress with the filtered value.
            if (_skipTextChange)
            {
                return;
            }

            TextBoxOnLostFocus(sender, e);
        }

        //This is a workaround because when changing control and coming back, only the first textbox is getting focus and mouse event is needed to focus the other textboxes
        private void textBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null || textBox.IsKeyboardFocusWithin)
            {
                return;
            }

            // Only clicks on the inner text area, recognised by the runtime type name TextBoxView,
            // are taken over; clicks elsewhere in the box keep their normal handling.
            if (e.OriginalSource.GetType().Name != "TextBoxView")
            {
                return;
            }

            // Marking the event handled stops the default click processing, and focus is set on
            // the clicked box directly.
            e.Handled = true;
            textBox.Focus();
        }

        private void MoveToNextControl(UIElement textBox)
        {
            // Wrapped lets traversal continue from the start of the focus scope when the box is
            // the last element.
            TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next) { Wrapped = true };
            textBox.MoveFocus(request);
        }

        /// <summary>
        /// Does nothing if already invalid, so the error is added once per change of state. Without
        /// a binding on IpAddress only the flag changes; with one, a validation error naming
        /// _currentIpAddress is attached so the binding reports it.
        /// </summary>
        private void SetControlAsInvalid()
        {
            if (!IsIpAddressValid)
            { 
                return;
            }

            IsIpAddressValid = false;
            var bindingExpression = GetBindingExpression(IpAddressProperty);
            if (bindingExpression == null)
            {
                return;
            }

            var validationError = new ValidationError(new DataErrorValidationRule(), bindingExpression)
            { ErrorContent = $"{Properties.Resources.IpAddressControl_InvalidInputValue} - {_currentIpAddress}" };
            Validation.MarkInvalid(bindingExpression, validationError);
        }

        /// <summary>
        /// Mirror of SetControlAsInvalid: clears the validation error added there when the flag
        /// goes back to true.
        /// </summary>
        private void SetControlAsValid()
        {
            if (IsIpAddressValid)
            {
                return;
            }

            IsIpAddressValid = true;

            var bindingExpression = GetBindingExpression(IpAddressProperty);
            if (bindingExpression == null)
            {
                return;
            }

            Validation.ClearInvalid(bindingExpression);
        }
    }
}
