using Syncfusion.XForms.Buttons;
using Prism.Navigation;
using ZalvoLio.Behaviors;
using ZalvoLio.Helpers;
using ZalvoLio.Services;
using ZalvoLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryPage : ContentPage
    {
    }
}
