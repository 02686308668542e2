using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPolyLinePage : ContentPage {
        /// <summary>
        /// Created in code, not XAML; the page's content until the view model's map replaces it.
        /// </summary>
        private global::Xamarin.Forms.Maps.Map MyMap;

        public MapPolyLinePage() {
            InitializeComponent();
        }

        private void InitializeComponent() {
            this.MyMap = new global::Xamarin.Forms.Maps.Map();
            SetValue(Prism.Mvvm.ViewModelLocator.AutowireViewModelProperty, true);
            SetBinding(Page.TitleProperty, new Binding("Title"));
            Content = MyMap;
            SetBinding(ContentProperty, new Binding("Map"));
        }
    }
}
