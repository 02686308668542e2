/*
 * Turning the switch on starts a sync and chooses where to go from the result. On success, and on
 * failure with no internet, the normal navigate command runs. On failure while the device has
 * internet, the login navigation command runs instead. Only the success branch wraps its cast and
 * command call in a try block that reports exceptions to App Center. Turning the switch off does
 * nothing.
 */
using ZalvoLio.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPage : ContentPage
    {
        public SyncPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
        }

        protected override void OnDisappearing()
        {
        }

        private async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                // The page stays put until the sync result is known.
                var success = await Sync.SyncAsync(false, false, false);
                if (success)
                {
                    try
                    {
                        var vm = (ViewModels.SyncPageViewModel)BindingContext;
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
                else if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // This cast and the command call are not in a try block, so exceptions here
                    // are not tracked.
                    var vm = (ViewModels.SyncPageViewModel)BindingContext;
                    if (vm.NavigateLoginCommand.CanExecute(null))
                    {
                        vm.NavigateLoginCommand.Execute(null);
                    }
                }
                else
                {
                    // Without internet, a failed sync still moves on through the same command used
                    // on success.
                    var vm = (ViewModels.SyncPageViewModel)BindingContext;
                    if (vm.NavigateCommand.CanExecute(null))
                    {
                        vm.NavigateCommand.Execute(null);
                    }
                }
            }
        }
    }
}
