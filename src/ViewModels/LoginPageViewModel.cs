/*
 * Logs a carrier in and prepares the device for that account. The constructor fills the credential
 * fields from stored preferences, or from defaults when none are stored, and posts a notify
 * message that depends on the route type. OnSubmit runs on a background task and calls
 * ValidateCredentials, which fills the private account fields and App.IsCarrierRoute from the
 * server's reply. On success the values are saved to preferences and copied back into App, the
 * local database is deleted, a full sync runs and the delivery page opens. On failure the busy
 * flags are cleared and an error prompt is shown.
 */
using System;
using Prism.Navigation;
using Xamarin.Forms;
using Prism.Services;
using ZalvoLio.Helpers;
using ZalvoLio.Repository;
using System.Threading.Tasks;
using ZalvoLio.Models;
using Xamarin.Essentials;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace ZalvoLio.ViewModels
{
    public class LoginPageViewModel : ViewModelBase, INavigationAware, INavigatedAware
    {
        private IPageDialogService _dialogService;
        
        private ISyncEndPointRepository _syncEndPointRepository;
        private IAccountRepository _accountRepository;

        /// <summary>
        /// Both actions are invoked on the main thread, and the constructor attaches their
        /// handlers.
        /// </summary>
        public Action DisplayInvalidLoginPrompt;
        public Action DisplayInvalidGroupPrompt;

        public ICommand SubmitCommand { get; protected set; }
        protected INavigationService _navigationService { get; }

        public LoginPageViewModel(ISyncEndPointRepository syncEndPointRepository, IAccountRepository accountRepository, INavigationService navigationService, IPageDialogService dialogService) : base(navigationService)
        {
            _syncEndPointRepository = syncEndPointRepository;
            _navigationService = navigationService;
            _dialogService = dialogService;
            _accountRepository = accountRepository;
            SubmitCommand = new Command(OnSubmit);

            DisplayInvalidLoginPrompt += () => {
                // The alert task is not awaited, so the action returns as soon as the dialog is
                // requested.
                _dialogService.DisplayAlertAsync("Error", "Invalid Login or no internet access, try again", "OK");
            };

            DisplayInvalidGroupPrompt += () => {
                _dialogService.DisplayAlertAsync("Error", "Invalid Group Id or no internet access, try again", "OK");
            };

            var tmpUserId = Helpers.Settings.GetPreference("UserId");
            var tmpPassword = Helpers.Settings.GetPreference("Password");

            // A stored value is used only when it differs from the marker string; otherwise the
            // default pair is filled in, and ValidateCredentials later swaps it for the account's
            // own credentials.
            UserId = tmpUserId != "!!!xxx!!!" ? tmpUserId : "HomeDelivery";
            Password = tmpPassword != "!!!xxx!!!" ? tmpPassword : "test";

            Title = "Login";

            Analytics.TrackEvent("Login");

            // The message name depends on App.IsCarrierRoute as it stands when the page is built,
            // before any login on this page.
            Task.Factory.StartNew(async () =>
            {
                if (App.IsCarrierRoute.ToLower() == "true")
                {
                    MessagingCenter.Send("MyApp", "MultiNotifyMsg", "From BlePairingViewModel");
                }
                else
                {
                    MessagingCenter.Send("MyApp", "NotifyMsg", "From BlePairingViewModel");
                }
            });
        }

        /// <summary>
        /// IsBusy and App.Syncing are set before the background task starts, so the page shows busy
        /// at once. Every remaining step runs on that task.
        /// </summary>
        public void OnSubmit()
        {
            IsBusy = true;

            App.Syncing = true;

            Task.Factory.StartNew(async () =>
            {
                try
                {
                    // endPoint must be set before ValidateCredentials runs, because the request
                    // URL is built from it.
                    endPoint = App.SyncUrl;

                    var validCredentials = await ValidateCredentials();

                    if (validCredentials)
                    {
                        // These values are saved only after a successful validation.
                        // IsCarrierRoute is saved from the App value that ValidateCredentials just
                        // set.
                        Helpers.Settings.SetPreference("UserId", userId);
                        Helpers.Settings.SetPreference("Password", password);
                        Helpers.Settings.SetPreference("Active", active);
                        Helpers.Settings.SetPreference("CompanyId", companyId.ToString());
                        Helpers.Settings.SetPreference("Manager", manager);
                        Helpers.Settings.SetPreference("IsCarrierRoute", App.IsCarrierRoute);
                        Helpers.Settings.SetPreference("RouteName", routeName);
                        Helpers.Settings.SetPreference("RouteNumber", routeNumber);
                        Helpers.Settings.SetPreference("PushRouteId", routeId);
                        Helpers.Settings.SetPreference("SpecialInstructionsOnly", "false");

                        // App is reloaded from the stored preferences so that the in-memory values
                        // match what was saved.
                        App.RouteNumber = Helpers.Settings.GetPreference("RouteNumber");
                        App.UserId = Helpers.Settings.GetPreference("UserId");
                        App.Password = Helpers.Settings.GetPreference("Password");
                        App.Active = Helpers.Settings.GetPreference("Active");
                        App.CompanyId = Helpers.Settings.GetPreference("CompanyId");
                        App.IsCarrierRoute = Helpers.Settings.GetPreference("IsCarrierRoute");
                        App.RouteName = Helpers.Settings.GetPreference("RouteName");
                        App.PushRouteId = Helpers.Settings.GetPreference("PushRouteId");

                        // The old data is deleted before the full sync so the new account's
                        // records replace it.
                        App.DeleteDatabase();

                        await Sync.SyncAsync(true, true, true);

                        // The preference was set to "false" above, so App starts every fresh login
                        // with special-instructions-only turned off.
                        App.SpecialInstructionsOnly = Helpers.Settings.GetPreference("SpecialInstructionsOnly");

                        try
                        {
                            // Navigation has to run on the main thread. Both route types currently
                            // open the same page with id=today.
                            Device.BeginInvokeOnMainThread(() => {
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

                        // On success this return skips the reset below, so IsBusy and App.Syncing
                        // stay set as the app leaves the page.
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }

                // A refused or failed login leaves the page usable and the sync free.
                IsBusy = false;
                App.Syncing = false;

                // The prompt is shown both when the credentials are rejected and when any step
                // throws, including the sync.
                Device.BeginInvokeOnMainThread(() => {
                    DisplayInvalidLoginPrompt();
                });
            });
        }

        /// <summary>
        /// These fields are filled by ValidateCredentials and read by OnSubmit afterward, so they
        /// carry the account data between the two calls.
        /// </summary>
        int companyId;
        string endPoint;
        string active;
        string routeId;
        string manager;
        string routeName;
        string routeNumber;

        string userId;

        public string UserId
        {
            get { return userId; }
            set { SetProperty(ref userId, value); }
        }

        string password;

        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        /// <summary>
        /// Returns false without making a request when there is no internet access. An account that
        /// is null or has a null Active also counts as invalid, and only a valid account overwrites
        /// the shared fields.
        /// </summary>
        public async Task<bool> ValidateCredentials()
        {
            var retValue = false;
            // Escaping keeps characters such as "/" or "?" in the credentials from splitting the
            // path; for example, "a/b" becomes "a%2Fb".
            var endpoint = endPoint + "/hdapi/accounts/get/" + App.CompanyId + "/" + Uri.EscapeDataString(UserId) + "/" + Uri.EscapeDataString(Password);

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Account account = await _accountRepository.GetItemAsync(endpoint);

                if (account != null && account.Active != null)
                {
                    companyId = account.CorporateID;
                    active = account.Active;
                    routeId = account.RouteID;
                    manager = account.RouteManager;
                    // Only a RouteManager value of exactly "1" marks a carrier route; null, empty
                    // or any other value means "false".
                    if (!String.IsNullOrEmpty(account.RouteManager))
                    {
                        if (account.RouteManager == "1")
                        {
                            App.IsCarrierRoute = "true";
                        }
                        else
                        {
                            App.IsCarrierRoute = "false";
                        }
                    }
                    else
                    {
                        App.IsCarrierRoute = "false";
                    }

                    if (!String.IsNullOrEmpty(App.IsCarrierRoute))
                    {
                        // A carrier route uses CarrierID for both the name and the number, so
                        // CarrierID 42 gives "Carrier: 42" and "42". Other routes take the name
                        // and id from account.Route.
                        if (App.IsCarrierRoute.ToLower() == "true")
                        {
                            routeName = "Carrier: " + account.CarrierID.ToString();
                            routeNumber = account.CarrierID.ToString();
                        }
                        else
                        {
                            routeName = account.Route.RouteName;
                            routeNumber = account.Route.RouteID;
                        }
                    }
                    else
                    {
                        routeName = account.Route.RouteName;
                        routeNumber = account.Route.RouteID;
                    }

                    // When the fields still hold the constructor's defaults (compared ignoring
                    // case), they are replaced with the account's stored username and password,
                    // and those are what OnSubmit saves.
                    if (UserId.ToLower() == "homedelivery")
                    {
                        if (Password.ToLower() == "test")
                        {
                            UserId = account.Username;
                            Password = account.Password;
                        }
                    }

                    retValue = true;
                }
            }

            return retValue;
        }
    }
}
