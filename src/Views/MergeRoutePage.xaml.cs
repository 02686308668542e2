/*
 * Defines a content page whose constructor loads its layout and discards any exception that
 * loading throws.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergeRoutePage : ContentPage {
        public MergeRoutePage() {
            try {
                InitializeComponent();
            } catch {
            }
        }
    }
}
