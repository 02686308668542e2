using Syncfusion.XForms.Buttons;
using Prism.Navigation;
using ZalvoLio.Behaviors;
using ZalvoLio.Helpers;
using ZalvoLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryPage : ContentPage
    {
        private Label DeliveryCount;
        private ListView MyPageName;

        /// <summary>
        /// Clears the selection so rows stay unhighlighted and the same row can be tapped again.
        /// </summary>
        private void MyPageName_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Selects a count's text, so that typing replaces it.
        /// </summary>
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            var entry = (Entry)sender;
            entry.CursorPosition = 0;
            entry.SelectionLength = entry.Text?.Length ?? 0;
        }
    }
}
