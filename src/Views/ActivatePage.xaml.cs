/*
 * Code-behind for a compiled Xamarin.Forms XAML page that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivatePage : ContentPage
    {
        public ActivatePage()
        {
            // Builds the XAML-declared controls; named fields stay null until this runs.
            InitializeComponent();
        }
    }
}
