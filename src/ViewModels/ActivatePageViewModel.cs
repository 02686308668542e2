/*
 * Activates the device against a sync service. The user enters a group, user and password. On
 * submit, the group is resolved to a sync endpoint and company, and the credentials are checked
 * against that endpoint. The results are then saved to preferences and copied into static App
 * fields before a full sync runs. ValidateGroup must run before ValidateCredentials, because it
 * fills the endpoint, active flag and company id that the credential check and the saved settings
 * depend on. OnSubmit drives that chain on a background task and sends prompts and navigation back
 * to the main thread.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using ZalvoLio.Repository;
using ZalvoLio.Models.SyncModels;
using ZalvoLio.Models;
using ZalvoLio.Helpers;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace ZalvoLio.ViewModels
{
    public class ActivatePageViewModel : ViewModelBase
    {
        private IPageDialogService _dialogService;
        private ISyncEndPointRepository _syncEndPointRepository;
        private IAccountRepository _accountRepository;

        /// <summary>
        /// Alert hooks that OnSubmit invokes on the main thread. Because they are public delegate
        /// fields, a view can add or replace handlers; the constructor attaches the default error
        /// dialogs.
        /// </summary>
        public Action DisplayInvalidLoginPrompt;
        public Action DisplayInvalidGroupPrompt;
        public Action DisplayInternetUnavailablePrompt;

        /// <summary>
        /// Filled by ValidateGroup from the endpoint record. OnSubmit saves it to preferences only
        /// after the credentials also validate.
        /// </summary>
        private string endPoint;
        private string active;
        private int companyId;
        /// <summary>
        /// Set by ValidateCredentials to the string "true" or "false" and stored as a string
        /// preference, so readers compare it as lowercase text rather than as a bool.
        /// </summary>
        private string IsCarrierRoute;
        /// <summary>
        /// routeName and routeNumber are filled by ValidateCredentials, either from the carrier id
        /// or from the account's route.
        /// </summary>
        private string routeName;
        private string routeId;
        private string routeNumber;

        /// <summary>
        /// The bound backing fields hold what the user typed. After a successful credential check,
        /// OnSubmit writes these fields straight to preferences.
        /// </summary>
        private string groupId;
        public string GroupId
        {
            get => groupId;
            set { SetProperty(ref groupId, value); }
        }

        private string userId;
        public string UserId
        {
            get => userId;
            set { SetProperty(ref userId, value); }
        }

        private string password;
        public string Password
        {
            get => password;
            set { SetProperty(ref password, value); }
        }

        private string statusText;
        public string StatusText
        {
            get => statusText;
            set { SetProperty(ref statusText, value); }
        }

        public ICommand SubmitCommand { get; protected set; }
        protected INavigationService _navigationService { get; }

        public ActivatePageViewModel(ISyncEndPointRepository syncEndPointRepository,
                                     IAccountRepository accountRepository,
                                     INavigationService navigationService,
                                     IPageDialogService dialogService) : base(navigationService)
        {
            _syncEndPointRepository = syncEndPointRepository;
            _navigationService = navigationService;
            _dialogService = dialogService;
            _accountRepository = accountRepository;

            SubmitCommand = new Command(OnSubmit);

            // The dialog tasks are not awaited, so each hook starts the alert and returns
            // immediately.
            DisplayInvalidLoginPrompt += () => _dialogService.DisplayAlertAsync("Error", "Invalid Login, try again", "OK");
            DisplayInvalidGroupPrompt += () => _dialogService.DisplayAlertAsync("Error", "Invalid Group Id, try again", "OK");
            DisplayInternetUnavailablePrompt += () => _dialogService.DisplayAlertAsync("Error", "Internet is not available.", "OK");

            // Prefills the form from saved preferences. A stored value equal to "!!!xxx!!!" is
            // treated as unset and replaced by a fixed default; for example, a GroupId that reads
            // as that string shows "demo".
            var groupId = Settings.GetPreference("GroupId");
            var userId = Settings.GetPreference("UserId");
            var password = Settings.GetPreference("Password");

            GroupId = groupId != "!!!xxx!!!" ? groupId : "demo";
            UserId = userId != "!!!xxx!!!" ? userId : "news";
            Password = password != "!!!xxx!!!" ? password : "test";

            Title = "Activate";

            Analytics.TrackEvent("Activate", null);
        }

        /// <summary>
        /// Runs on every navigation to this page. Keeping the screen on and the permission request
        /// both touch platform UI state, so they are queued onto the main thread.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
           
            Device.BeginInvokeOnMainThread(() =>
            {
                DeviceDisplay.KeepScreenOn = true;
                Utility.RequestLocationPermission();
            });
        }

        /// <summary>
        /// Checks the location-when-in-use permission and asks for it only when it is not already
        /// granted. The resulting status stays local and any exception is swallowed.
        /// </summary>
        private async Task RequestLocationPermission()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse);
                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.LocationWhenInUse });
                    status = results[Permission.LocationWhenInUse];
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sets the busy flag and status on the calling thread, then runs the checks on a
        /// background task so the UI stays responsive. Each failure branch clears IsBusy and shows
        /// exactly one prompt. The success path leaves IsBusy set while navigation replaces the
        /// page. Any exception thrown anywhere in the chain, including the credential check or
        /// sync, is logged and reported with the invalid-group prompt.
        /// </summary>
        public void OnSubmit()
        {
            this.IsBusy = true;
            this.StatusText = "Checking Internet Availability...";

            Task.Factory.StartNew(async () =>
            {
                try
                {
                    if (App.IsInternetAvailable())
                    {
                        this.StatusText = "Validating Group...";
                        var isValidGroup = await ValidateGroup();
                        if (isValidGroup)
                        {
                            // CompanyId must be saved and copied into App before
                            // ValidateCredentials runs, because that method builds its URL from
                            // App.CompanyId rather than the companyId field.
                            Settings.SetPreference("CompanyId", companyId.ToString());

                            App.CompanyId = Settings.GetPreference("CompanyId");

                            this.StatusText = "Validating Credentials...";
                            var isValidCredentials = await ValidateCredentials();
                            if (isValidCredentials)
                            {
                                this.StatusText = "Synchronizing, please wait...";
                                
                                // All values are written to preferences first and then read back
                                // into the App fields, so App holds exactly what was stored.
                                // SpecialInstructionsOnly is reset to "false" on every activation.
                                Settings.SetPreference("UserId", userId);
                                Settings.SetPreference("Password", password);
                                Settings.SetPreference("GroupId", groupId);
                                Settings.SetPreference("SyncUrl", endPoint);
                                Settings.SetPreference("Active", active);
                                Settings.SetPreference("IsCarrierRoute", IsCarrierRoute);
                                Settings.SetPreference("RouteName", routeName);
                                Settings.SetPreference("RouteNumber", routeNumber);
                                Settings.SetPreference("PushRouteId", routeId);
                                Settings.SetPreference("SpecialInstructionsOnly", "false");

                                App.RouteNumber = Settings.GetPreference("RouteNumber");
                                App.UserId = Settings.GetPreference("UserId");
                                App.Password = Settings.GetPreference("Password");
                                App.GroupId = Settings.GetPreference("GroupId");
                                App.SyncUrl = Settings.GetPreference("SyncUrl");
                                App.Active = Settings.GetPreference("Active");
                                App.CompanyId = Settings.GetPreference("CompanyId");
                                App.IsCarrierRoute = Settings.GetPreference("IsCarrierRoute");
                                App.RouteName = Settings.GetPreference("RouteName");
                                App.PushRouteId = Settings.GetPreference("PushRouteId");

                                // The sync starts only after every App field is populated.
                                // SpecialInstructionsOnly is read back after the sync completes,
                                // so any value stored during the sync is what App ends up with.
                                await Sync.SyncAsync(true, true, false);

                                App.SpecialInstructionsOnly = Settings.GetPreference("SpecialInstructionsOnly");

                                // The recurring sync is scheduled only after the first sync
                                // succeeds, using the interval in App.SyncTimerMinutes.
                                Sync.ScheduleSyncTimer(App.SyncTimerMinutes);

                                try
                                {
                                    // Navigation must run on the main thread. The leading "/"
                                    // makes Prism navigate absolutely, which replaces the stack so
                                    // the user cannot go back to activation. Both branches open
                                    // today's delivery page.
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
                                catch (Exception ex)
                                {
                                    Crashes.TrackError(ex);
                                }
                            }
                            else
                            {
                                this.IsBusy = false;
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DisplayInvalidLoginPrompt();
                                });
                            }
                        }
                        else
                        {
                            this.IsBusy = false;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DisplayInvalidGroupPrompt();
                            });
                        }
                    }
                    else
                    {
                        this.IsBusy = false;
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayInternetUnavailablePrompt();
                        });
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    this.IsBusy = false;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayInvalidGroupPrompt();
                    });
                }
            });
        }

        /// <summary>
        /// Builds a lookup URL from the EndPointService preference (or a default when it holds the
        /// unset marker), the escaped group id and a fixed service name and password, then fetches
        /// the endpoint record. For example, GroupId "a b" is sent as "a%20b". It returns true only
        /// for a non-null record with a non-null Active, and only then captures the endpoint,
        /// active flag and company id. Exceptions are logged and yield false, which OnSubmit
        /// reports as an invalid group.
        /// </summary>
        public async Task<bool> ValidateGroup()
        {
            var retValue = false;
            try
            {
                string username = "HomeDelivery";
                string password = "<password>";
                string endPointService = Settings.GetPreference("EndPointService");
                string syncEndPointUrl = (endPointService != "!!!xxx!!!" ? endPointService : "http://ep.endpoint.example") + "/api/EndPoint/GetHomeDelivery/" + Uri.EscapeDataString(GroupId) + "/" + Uri.EscapeDataString(username) + "/" + Uri.EscapeDataString(password);

                SyncEndPoint syncEndPoint = await _syncEndPointRepository.GetItemAsync(syncEndPointUrl);
                if (syncEndPoint != null)
                {
                    if (syncEndPoint.Active != null)
                    {
                        endPoint = syncEndPoint.EndPoint;
                        active = syncEndPoint.Active;
                        companyId = syncEndPoint.CompanyId;
                        retValue = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return retValue;
        }

        /// <summary>
        /// Builds the login URL from the endpoint captured by ValidateGroup, App.CompanyId and the
        /// escaped UserId and Password. It has no catch of its own, so a request failure reaches
        /// OnSubmit's handler. It returns true only for a non-null account whose Active is
        /// non-null.
        /// </summary>
        public async Task<bool> ValidateCredentials()
        {
            var retValue = false;

            string apiAccountLogin = endPoint + "/hdapi/accounts/get/" + App.CompanyId + "/" + Uri.EscapeDataString(UserId) + "/" + Uri.EscapeDataString(Password);
            Account account = await _accountRepository.GetItemAsync(apiAccountLogin);
            if (account != null)
            {
                if (account.Active != null)
                {
                    // Only a RouteManager of exactly "1" marks a carrier route. Null, empty or any
                    // other value, such as "0", gives "false".
                    if (string.IsNullOrEmpty(account.RouteManager))
                    {
                        IsCarrierRoute = "false";
                    }
                    else if (account.RouteManager == "1")
                    {
                        IsCarrierRoute = "true";
                    }
                    else
                    {
                        IsCarrierRoute = "false";
                    }

                    // Carrier routes are labelled by carrier id; for example, CarrierID 42 gives
                    // routeName "Carrier: 42" and routeNumber "42". Other accounts take the name
                    // and id from account.Route.
                    if (!string.IsNullOrEmpty(IsCarrierRoute) && (IsCarrierRoute.ToLower() == "true"))
                    {
                        routeName = "Carrier: " + account.CarrierID.ToString();
                        routeNumber = account.CarrierID.ToString();
                    }
                    else
                    {
                        routeName = account.Route.RouteName;
                        routeNumber = account.Route.RouteID;
                    }

                    // When the entered login matches "homedelivery"/"test" ignoring case, the
                    // bound UserId and Password are replaced with the account's own. Because the
                    // setters update the backing fields, these replaced values are what OnSubmit
                    // saves.
                    if (UserId.ToLower() == "homedelivery" && Password.ToLower() == "test")
                    {
                        UserId = account.Username;
                        Password = account.Password;
                    }

                    retValue = true;
                }
            }

            return retValue;
        }
    }
}
