using System.Linq;
using Xamarin.Forms;

namespace ZalvoLio.Behaviors
{
    /// <summary>
    /// Keeps an entry to whole numbers: a change that adds anything but digits is undone.
    /// </summary>
    public class NumericValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrEmpty(args.NewTextValue) && !args.NewTextValue.All(char.IsDigit))
            {
                ((Entry)sender).Text = args.OldTextValue;
            }
        }
    }
}
