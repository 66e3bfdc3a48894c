/*
 * A WPF user control that edits a dotted four-part address in four text boxes and keeps it in sync
 * with the Address dependency property in both directions. Setting Address splits the string on
 * dots into the segments, and any segment edit rebuilds Address by joining the four texts with
 * dots; suppressAddressUpdate keeps these two paths from feeding each other. Preview key and
 * text-input handlers let only digits, arrows, backspace, period, Tab, Delete and Ctrl+V/A/C/X
 * through, and move focus to the neighbouring element at segment edges. Border brushes follow
 * keyboard focus and the enabled state.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Syvilin.Bat.Drop.Controls
{
    /// <summary>
    /// Interaction logic for IpTextBox.xaml
    /// </summary>
    public partial class IpTextBox : UserControl
    {
        #region Constants

        /// <summary>
        /// Digit keys leave e.Handled false in UIElement_OnPreviewKeyDown, so the keystroke reaches
        /// text input, where UISegment_PreviewTextInput makes the actual decision.
        /// </summary>
        private static readonly List<Key> DigitKeys = [Key.D0, Key.D1, Key.D2, Key.D3, Key.D4, Key.D5, Key.D6, Key.D7, Key.D8, Key.D9,
                                                 Key.NumPad0, Key.NumPad1, Key.NumPad2, Key.NumPad3, Key.NumPad4, Key.NumPad5, Key.NumPad6, Key.NumPad7, Key.NumPad8, Key.NumPad9];

        /// <summary>
        /// Right and Left only move focus when the caret sits at a segment edge; otherwise they
        /// move the caret as usual.
        /// </summary>
        private static readonly List<Key> MoveForwardKeys = [Key.Right];

        private static readonly List<Key> MoveBackwardKeys = [Key.Left];

        /// <summary>
        /// These pass through the catch-all branch of the key-down handler unhandled, alongside the
        /// Ctrl shortcuts.
        /// </summary>
        private static readonly List<Key> OtherAllowedKeys = [Key.Tab, Key.Delete];

        #endregion

        #region Members

        /// <summary>
        /// Ordered first to last; MoveFocusToPreviousSegment uses this order to find the segment
        /// before the current one.
        /// </summary>
        private readonly List<TextBox> segments = [];

        /// <summary>
        /// True while AddressChanged writes segment texts, so each TextChanged during that loop
        /// does not rebuild Address from a half-updated set of segments and re-enter
        /// AddressChanged.
        /// </summary>
        private bool suppressAddressUpdate;
        /// <summary>
        /// Static, so it holds the last key pressed in any instance, not just this one.
        /// </summary>
        private static Key lastKey;

        #endregion

        #region Constructors

        public IpTextBox()
        {
            InitializeComponent();

            // The named segments only exist after InitializeComponent, so they are collected here.
            segments.Add(FirstSegment);
            segments.Add(SecondSegment);
            segments.Add(ThirdSegment);
            segments.Add(LastSegment);

            // A missing resource key gives null here; a resource that is not a SolidColorBrush
            // throws InvalidCastException.
            accentBrush = (SolidColorBrush)Application.Current.Resources["AccentSelectBrush"];
            disableBrush = (SolidColorBrush)Application.Current.Resources["DisableBackground"];
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns a copy with one character replaced, e.g. ("192", 1, '5') gives "152"; an empty
        /// value yields just the letter, and an index outside a non-empty value throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static string ReplaceAt(string value, int index, char letter)
        {
            if (value.Length == 0)
            {
                return letter.ToString();
            }

            var chars = value.ToCharArray();
            chars[index] = letter;
            return new string(chars);
        }

        private static void AddressChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is IpTextBox ipTextBox)
            {
                // A null Address becomes empty, which splits into one empty part and so clears
                // every segment.
                var value = e.NewValue as string ?? string.Empty;
                ipTextBox.suppressAddressUpdate = true;
                var parts = value.Split('.');
                // Each dot-separated part fills the segment at the same position; parts beyond
                // the fourth are ignored, and segments without a part are cleared.
                for (var index = 0; index < ipTextBox.segments.Count; index++)
                {
                    ipTextBox.segments[index].Text = index < parts.Length ? parts[index] : string.Empty;
                }
                ipTextBox.suppressAddressUpdate = false;
            }
        }

        /// <summary>
        /// Setting e.Handled to true here swallows the key before the segment text box sees it.
        /// </summary>
        private void UIElement_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            lastKey = e.Key;
            if (DigitKeys.Contains(e.Key))
            {

            }
            else if (MoveBackwardKeys.Contains(e.Key))
            {
                // With the caret at 0 the key is swallowed and focus moves back; in the first
                // segment it is swallowed with no move.
                e.Handled = ShouldCancelBackwardKeyPress();
                HandleBackwardKeyPress();
            }
            else if (MoveForwardKeys.Contains(e.Key))
            {
                // Text "123" with caret 3 is swallowed and focus moves on; text "12" with caret 2
                // is not swallowed, yet focus still moves because the caret is at the end.
                e.Handled = ShouldCancelForwardKeyPress();
                HandleForwardKeyPress();
            }
            else if (e.Key == Key.Back)
            {
                // Backspace is never swallowed; it only moves focus back when the caret is at 0
                // with nothing selected.
                HandleBackspaceKeyPress();
            }
            else if (e.Key == Key.OemPeriod)
            {
                // A period is never typed into a segment; it moves focus on only from a non-empty
                // segment with the caret at its end.
                e.Handled = true;
                HandlePeriodKeyPress();
            }
            else
            {
                e.Handled = !AreOtherAllowedKeysPressed(e);
            }
        }

        /// <summary>
        /// HasFlag means extra modifiers still pass, e.g. Ctrl+Shift+V is allowed.
        /// </summary>
        private static bool AreOtherAllowedKeysPressed(KeyEventArgs e)
        {
            return (e.Key == Key.V && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control)) ||
                   (e.Key == Key.A && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control)) ||
                   (e.Key == Key.C && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control)) ||
                   (e.Key == Key.X && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control)) ||
                   OtherAllowedKeys.Contains(e.Key);
        }

        /// <summary>
        /// Together with ShouldCancelDigitKeyPress, typing "1" into a full "255" with the caret at
        /// 3 drops the "1" and moves focus onward; the digit is not carried into the next segment.
        /// </summary>
        private void HandleDigitPress()
        {
            if (FocusManager.GetFocusedElement(this) is TextBox textBox &&
                textBox.Text.Length == 3 &&
                textBox.CaretIndex == 3 &&
                textBox.SelectedText.Length == 0)
            {
                MoveFocusToNextSegment(textBox);
            }
        }

        private bool ShouldCancelDigitKeyPress()
        {
            return FocusManager.GetFocusedElement(this) is TextBox textBox &&
                textBox.Text.Length == 3 &&
                textBox.CaretIndex == 3 &&
                textBox.SelectedText.Length == 0;
        }

        /// <summary>
        /// Segments "192", "168", "", "" give Address "192.168..".
        /// </summary>
        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!suppressAddressUpdate)
            {
                Address = $"{FirstSegment.Text}.{SecondSegment.Text}.{ThirdSegment.Text}.{LastSegment.Text}";
            }

            // Auto-advances as soon as the third character lands at the end, e.g. after typing the
            // "2" of "192".
            if (FocusManager.GetFocusedElement(this) is TextBox textBox && textBox.Text.Length == 3 && textBox.CaretIndex == 3)
            {
                MoveFocusToNextSegment(textBox);
            }
        }

        private bool ShouldCancelBackwardKeyPress()
        {
            return FocusManager.GetFocusedElement(this) is TextBox textBox &&
                textBox.CaretIndex == 0;
        }

        private void HandleBackspaceKeyPress()
        {
            if (FocusManager.GetFocusedElement(this) is TextBox textBox &&
                textBox.CaretIndex == 0 &&
                textBox.SelectedText.Length == 0)
            {
                MoveFocusToPreviousSegment(textBox);
            }
        }

        private void HandleBackwardKeyPress()
        {
            if (FocusManager.GetFocusedElement(this) is TextBox textBox && textBox.CaretIndex == 0)
            {
                MoveFocusToPreviousSegment(textBox);
            }
        }

        private bool ShouldCancelForwardKeyPress()
        {
            return FocusManager.GetFocusedElement(this) is TextBox textBox &&
                textBox.CaretIndex == 3;
        }

        private void HandleForwardKeyPress()
        {
            if (FocusManager.GetFocusedElement(this) is TextBox textBox && textBox.CaretIndex == textBox.Text.Length)
            {
                MoveFocusToNextSegment(textBox);
            }
        }

        private void HandlePeriodKeyPress()
        {
            if (FocusManager.GetFocusedElement(this) is TextBox textBox && textBox.Text.Length > 0 &&
                textBox.CaretIndex == textBox.Text.Length)
            {
                MoveFocusToNextSegment(textBox);
            }
        }

        /// <summary>
        /// The target index is computed before focus leaves, then the caret is put at the end of
        /// that segment's text so further backspaces delete from its end.
        /// </summary>
        private void MoveFocusToPreviousSegment(TextBox currentTextBox)
        {
            if (currentTextBox != FirstSegment)
            {
                var index = segments.FindIndex(box => box == currentTextBox) - 1;
                // Clears any selection left behind in the segment being left.
                currentTextBox.SelectionLength = 0;
                currentTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));

                segments[index].CaretIndex = segments[index].Text.Length;
            }
        }

        private void MoveFocusToNextSegment(TextBox currentTextBox)
        {
            // In the last segment focus stays put.
            if (currentTextBox != LastSegment)
            {
                currentTextBox.SelectionLength = 0;
                currentTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Only text that int.TryParse accepts may be pasted: "12" passes, while "1.2" or "a"
        /// cancels the paste, as does clipboard data without Unicode text.
        /// </summary>
        private void DataObject_OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                e.CancelCommand();
                return;
            }

            var text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            if (!int.TryParse(text, out _))
            {
                e.CancelCommand();
            }
        }

        private void UISegment_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Exactly one digit character is accepted; any other text input is swallowed.
            if (e.Text == "0" ||
                e.Text == "1" ||
                e.Text == "2" ||
                e.Text == "3" ||
                e.Text == "4" ||
                e.Text == "5" ||
                e.Text == "6" ||
                e.Text == "7" ||
                e.Text == "8" ||
                e.Text == "9")
            {
                e.Handled = ShouldCancelDigitKeyPress();
                HandleDigitPress();
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Read once in the constructor from application resources.
        /// </summary>
        private readonly SolidColorBrush accentBrush;
        private readonly SolidColorBrush disableBrush;

        /// <summary>
        /// Any segment gaining focus turns all seven borders to the accent brush and losing focus
        /// turns them black, so moving between segments ends with the accent brush.
        /// </summary>
        private void UISegment_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((bool)e.NewValue))
            {
                FirstSegment.BorderBrush = accentBrush;
                SecondSegment.BorderBrush = accentBrush;
                ThirdSegment.BorderBrush = accentBrush;
                LastSegment.BorderBrush = accentBrush;
                FirstDot.BorderBrush = accentBrush;
                SecondDot.BorderBrush = accentBrush;
                ThirdDot.BorderBrush = accentBrush;
            }
            else
            {
                FirstSegment.BorderBrush = new SolidColorBrush(Colors.Black);
                SecondSegment.BorderBrush = new SolidColorBrush(Colors.Black);
                ThirdSegment.BorderBrush = new SolidColorBrush(Colors.Black);
                LastSegment.BorderBrush = new SolidColorBrush(Colors.Black);
                FirstDot.BorderBrush = new SolidColorBrush(Colors.Black);
                SecondDot.BorderBrush = new SolidColorBrush(Colors.Black);
                ThirdDot.BorderBrush = new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Enabling resets all borders to black and disabling applies the disable brush, regardless
        /// of focus.
        /// </summary>
        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (((bool)e.NewValue))
            {
                FirstSegment.BorderBrush = new SolidColorBrush(Colors.Black);
                SecondSegment.BorderBrush = new SolidColorBrush(Colors.Black);
                ThirdSegment.BorderBrush = new SolidColorBrush(Colors.Black);
                LastSegment.BorderBrush = new SolidColorBrush(Colors.Black);
                FirstDot.BorderBrush = new SolidColorBrush(Colors.Black);
                SecondDot.BorderBrush = new SolidColorBrush(Colors.Black);
                ThirdDot.BorderBrush = new SolidColorBrush(Colors.Black);
            }
            else
            {
                FirstSegment.BorderBrush = disableBrush;
                SecondSegment.BorderBrush = disableBrush;
                ThirdSegment.BorderBrush = disableBrush;
                LastSegment.BorderBrush = disableBrush;
                FirstDot.BorderBrush = disableBrush;
                SecondDot.BorderBrush = disableBrush;
                ThirdDot.BorderBrush = disableBrush;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Default null and BindsTwoWayByDefault, so a plain binding writes segment edits back to
        /// its source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty AddressProperty = DependencyProperty.Register(nameof(Address),
                                                                                                typeof(string),
                                                                                                typeof(IpTextBox),
                                                                                                new FrameworkPropertyMetadata(null, AddressChanged)
                                                                                                {
                                                                                                    BindsTwoWayByDefault = true
                                                                                                });

        public string? Address
        {
            get => (string?)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        #endregion

    }
}
