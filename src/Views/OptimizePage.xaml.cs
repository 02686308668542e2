/*
 * When its switch is turned on, the page optimizes stored routes through a new LocationRepository
 * and then runs the view model's navigate command. Turning the switch off does nothing.
 */
using ZalvoLio.Repository;
using ZalvoLio.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptimizePage : ContentPage
    {
        public OptimizePage()
        {
            InitializeComponent();
        }

        private async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                // Navigation waits for this to finish, and it sits outside the try block, so its
                // exceptions are not tracked here.
                await new LocationRepository(new DataService()).OptimizeRoutes();
                try
                {
                    // A binding context of another type makes the cast throw, and the error goes
                    // to App Center Crashes.
                    var vm = (ViewModels.OptimizePageViewModel)BindingContext;
                    if (vm.NavigateCommand.CanExecute(null))
                    {
                        vm.NavigateCommand.Execute(null);
                    }
                }
                catch (System.Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                }
            }
        }
    }
}
