using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GarroDex.Presentation.Behaviors
{
    /// <summary>
    /// Attached property for a TextBlock that shows the text between &lt;b&gt; and &lt;/b&gt; in
    /// bold. Nesting and other tags are not recognised.
    /// </summary>
    public class FormattedTextBehavior
    {
        public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.RegisterAttached
            ("FormattedText",
                typeof(string), typeof(FormattedTextBehavior), new UIPropertyMetadata("", FormattedTextChanged));

        public static string GetFormattedText(DependencyObject obj)
        {
            return (string) obj.GetValue(FormattedTextProperty);
        }

        public static void SetFormattedText(DependencyObject obj, string value)
        {
            obj.SetValue(FormattedTextProperty, value);
        }

        //This method gets called when the value of our FormattedText attached property changes, i.e. when we set it in the View.
        //This is where we parse the input string and make the parts between <b> and </b> bold.
        private static void FormattedTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var target = sender as TextBlock;
            if (target == null)
            {
                throw new InvalidOperationException("This Behavior Only Supports TextBlock");
            }

            var value = (string) e.NewValue;
            // A null or empty value clears the TextBlock and adds nothing.
            target.Inlines.Clear();
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            //This splits the string into an array on <b> and </b>
            var substrings = value.Split(new[] {"<b>", "</b>"}, StringSplitOptions.None);

            //This loop makes all alternating substrings (starting with the second one) bold
            for (var i = 0; i < substrings.Length; i++)
            {
                // For "a <b>b</b> c" the parts are "a ", "b" and " c", and only index 1 is bold. A
                // leading <b> yields an empty first run, which keeps bold on the odd indexes.
                target.Inlines.Add(new Run
                {
                    Text = substrings[i],
                    FontWeight = i % 2 == 1 ? FontWeights.Bold : FontWeights.Normal
                });
            }
        }
    }
}
