using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalvoLio.ViewModels;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapNavigateRouteReroutingPage : ContentPage
    {
        public MapNavigateRouteReroutingPage()
        {
            InitializeComponent();

            // The view model is attached while the markup loads; its route line joins the pins.
            map.MapElements.Add(((MapNavigateRouteReroutingPageViewModel)BindingContext).RouteLine);
        }
    }

    /// <summary>
    /// The same map, drawn from the demo route of its offline data item.
    /// </summary>
    public class MapNavigateRouteDemoPage : MapNavigateRouteReroutingPage
    {
    }
}
