/*
 * Backs the sync screen. It starts busy with ToggleTemp on and keeps the screen awake after
 * navigation. It offers two commands: one opens today's DeliveryPage as a new master-detail stack,
 * and the other goes to the login page.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalvoLio.ViewModels
{
    public class SyncPageViewModel : ViewModelBase, INavigatedAware
    {
        protected INavigationService _navigationService { get; }

        public ICommand NavigateCommand { get; private set; }

        public ICommand NavigateLoginCommand { get; private set; }


        bool _toggleTemp;
        public bool ToggleTemp
        {
            get { return _toggleTemp; }
            set { SetProperty(ref _toggleTemp, value); }
        }

        public SyncPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Sync";
            NavigateCommand = new Command(NavigateOption);
            NavigateLoginCommand = new Command(NavigateLoginOption);
            _navigationService = navigationService;
            IsBusy = true;

            ToggleTemp =true;

        }

        /// <summary>
        /// Runs on the main thread; both branches of the carrier-route check navigate to the same
        /// DeliveryPage URI with id=today.
        /// </summary>
        void NavigateOption(object obj)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (App.IsCarrierRoute.ToLower() == "true")
                {
                    _navigationService.NavigateAsync("/CustomMasterDetailPage/NavigationPage/DeliveryPage?id=today");
                }
                else
                {
                    _navigationService.NavigateAsync("/CustomMasterDetailPage/NavigationPage/DeliveryPage?id=today");
                }
               
            });
        }
        /// <summary>
        /// The relative URI navigates from the current page instead of resetting the stack as the
        /// delivery navigation does.
        /// </summary>
        void NavigateLoginOption(object obj)
        {
            Device.BeginInvokeOnMainThread(() => {
                _navigationService.NavigateAsync("NavigationPage/LoginPage");
            });
        }
        /// <summary>
        /// Keeping the screen on is applied on the main thread each time the page is navigated to.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                DeviceDisplay.KeepScreenOn = true;
            });
        }
    }
}
