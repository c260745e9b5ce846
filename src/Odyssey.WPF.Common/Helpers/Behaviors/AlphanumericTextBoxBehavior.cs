/*
 * Attached property that limits a TextBox to ASCII letters and digits. Setting IsEnabled to true
 * turns off the input method and hooks three filters: key-down for Space and Tab, typed text, and
 * pasted text. Setting it to false unhooks them. On anything other than a TextBox it does nothing.
 * WPF calls the change callback only when the value actually changes, so handlers are not attached
 * twice.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Odyssey.WPF.Common.Helpers.Behaviors
{
    public static class AlphanumericTextBoxBehavior
    {
        /// <summary>
        /// The + needs at least one character, so an empty string fails; an empty paste is
        /// therefore cancelled.
        /// </summary>
        private static readonly Regex AllowedPattern = new(@"^[A-Za-z0-9]+$", RegexOptions.Compiled);

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof(bool),
                typeof(AlphanumericTextBoxBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);
        public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not TextBox textBox) return;

            if ((bool)e.NewValue)
            {
                // With the input method off, composed input such as Korean cannot be entered.
                InputMethod.SetIsInputMethodEnabled(textBox, false);
                textBox.PreviewKeyDown += OnPreviewKeyDown;
                textBox.PreviewTextInput += OnPreviewTextInput;
                // Pasting does not raise PreviewTextInput, so it needs its own check.
                DataObject.AddPastingHandler(textBox, OnPasting);
            }
            else
            {
                InputMethod.SetIsInputMethodEnabled(textBox, true);
                textBox.PreviewKeyDown -= OnPreviewKeyDown;
                textBox.PreviewTextInput -= OnPreviewTextInput;
                DataObject.RemovePastingHandler(textBox, OnPasting);
            }
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // 스페이스(Key.Space), 탭(Key.Tab) 차단
            if (e.Key == Key.Space || e.Key == Key.Tab)
                e.Handled = true;
        }

        private static void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!AllowedPattern.IsMatch(e.Text))
                e.Handled = true;
        }

        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.DataObject.GetDataPresent(typeof(string)))
            {
                e.CancelCommand();
                return;
            }

            var text = (string)e.DataObject.GetData(typeof(string))!;
            // The whole pasted string must match: "ab c" cancels the entire paste rather than
            // dropping the space.
            if (!AllowedPattern.IsMatch(text))
                e.CancelCommand();
        }
    }
}
