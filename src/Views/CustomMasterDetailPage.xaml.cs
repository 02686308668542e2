using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomMasterDetailPage : MasterDetailPage
    {
        /// <summary>
        /// The menu; navigation sets the detail.
        /// </summary>
        public CustomMasterDetailPage()
        {
            InitializeComponent();
        }
    }
}
