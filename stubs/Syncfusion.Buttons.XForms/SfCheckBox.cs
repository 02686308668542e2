// Stand-in for Syncfusion.XForms.Buttons.SfCheckBox: a check box with a caption; IsChecked binds two-way.
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfCheckBox : CheckBox
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int CornerRadius { get; set; }

        public double BorderWidth { get; set; }

        public double FontSize { get; set; }
    }
}
