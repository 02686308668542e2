/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML and clears a list's selection
 * whenever a row is picked.
 */
using ZalvoLio.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliverySingleCopyPage : ContentPage
    {
        public DeliverySingleCopyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clearing the selection leaves no row highlighted and lets the same row raise
        /// ItemSelected again when tapped.
        /// </summary>
        private void MyPageName_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
