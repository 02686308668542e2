/*
 * Drives the screen shown while optimizing. It starts busy with ToggleTemp on and keeps the device
 * screen awake once navigated to. Its NavigateCommand opens today's DeliveryPage as a fresh
 * master-detail stack.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalvoLio.ViewModels {
    public class OptimizePageViewModel : ViewModelBase, INavigatedAware {
        protected INavigationService _navigationService { get; }

        public ICommand NavigateCommand { get; private set; }

        bool _toggleTemp;
        public bool ToggleTemp {
            get { return _toggleTemp; }
            set { SetProperty(ref _toggleTemp, value); }
        }

        public OptimizePageViewModel(INavigationService navigationService) : base(navigationService) {
            Title = "Optimizing";
            NavigateCommand = new Command(NavigateOption);
            _navigationService = navigationService;
            IsBusy = true;

            ToggleTemp = true;

        }

        /// <summary>
        /// Navigation is posted to the main thread, and either value of App.IsCarrierRoute leads to
        /// the same DeliveryPage URI with id=today.
        /// </summary>
        void NavigateOption(object obj) {
            Device.BeginInvokeOnMainThread(() => {
                if (App.IsCarrierRoute.ToLower() == "true") {
                    _navigationService.NavigateAsync("/CustomMasterDetailPage/NavigationPage/DeliveryPage?id=today");
                } else {
                    _navigationService.NavigateAsync("/CustomMasterDetailPage/NavigationPage/DeliveryPage?id=today");
                }

            });
        }
        /// <summary>
        /// Uses a relative URI, so the login page is reached from the current navigation context
        /// rather than by resetting the stack.
        /// </summary>
        void NavigateLoginOption(object obj) {
            Device.BeginInvokeOnMainThread(() => {
                _navigationService.NavigateAsync("NavigationPage/LoginPage");
            });
        }
        /// <summary>
        /// KeepScreenOn is set on the main thread and is not cleared anywhere in this class.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters) {
            Device.BeginInvokeOnMainThread(() => {
                DeviceDisplay.KeepScreenOn = true;
            });
        }
    }
}
