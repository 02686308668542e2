using Esri.ArcGISRuntime.Security;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using ZalvoLio.ArcGIS.Managers;
using ZalvoLio.ArcGIS.Models;
using ZalvoLio.ArcGIS.Views;
using ZalvoLio.Helpers;
using ZalvoLio.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalvoLio.ViewModels
{
    public class CustomMasterDetailPageViewModel : BindableBase
    {
        //fields
        private INavigationService _navigationService;
        /// <summary>
        /// Static, so every instance shares one sample list, and it is rebuilt before each
        /// download.
        /// </summary>
        private static List<SampleInfo> _listSampleItems;
        /// <summary>
        /// Name of the sample tree category that holds both map pages.
        /// </summary>
        private static readonly string _categoryName = "Network analysis";

        #region "Commands"
        public DelegateCommand<string> OnNavigationCommand { get; set; }
        #endregion

        #region "Private Vars"
        private string _todayDelivery = string.Empty;
        private string _tomorrowDelivery = string.Empty;
        #endregion


        #region "Properties"
        public string TodayDelivery
        {
            get { return _todayDelivery; }
            set { SetProperty(ref _todayDelivery, value); }
        }

        public string TomorrowDelivery
        {
            get { return _tomorrowDelivery; }
            set { SetProperty(ref _tomorrowDelivery, value); }
        }
        #endregion

        public CustomMasterDetailPageViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            OnNavigationCommand = new DelegateCommand<string>(NavigateAsync);


            // The two targets differ only in the id query value passed to DeliveryPage.
            if (App.IsCarrierRoute.ToLower() == "true")
            {
                TodayDelivery = "NavigationPage/DeliveryPage?id=today";
                TomorrowDelivery = "NavigationPage/DeliveryPage?id=tomorrow";
            }
            else
            {
                TodayDelivery = "NavigationPage/DeliveryPage?id=today";
                TomorrowDelivery = "NavigationPage/DeliveryPage?id=tomorrow";
            }
        }


        /// <summary>
        /// MergeRouteNumber is cleared on every menu navigation. The two map pages first get their
        /// offline data; the download helpers report their own errors, so navigation still follows
        /// a cancelled or failed download.
        /// </summary>
        private async void NavigateAsync(string page)
        {
            App.MergeRouteNumber = string.Empty;
            if (page.Contains("MapNavigateRouteDemoPage"))
            {
                await DownloadDemoMap();
            }
            else if (page.Contains("MapNavigateRouteReroutingPage"))
            {
                await DownloadRouteMap();
            }

            try
            {
                // A page string containing "exit" in any case closes the app instead of
                // navigating. If no platform service is registered, nothing happens.
                if(page.ToLower().Contains("exit"))
                {
                    var closer = DependencyService.Get<ICloseApplication>();
                    closer?.closeApplication();
                }
                else
                {
                    // Page strings are relative URIs such as
                    // "NavigationPage/DeliveryPage?id=today".
                    await _navigationService.NavigateAsync(new Uri(page, UriKind.Relative));
                }
            }
            catch (Exception)
            {
            }
        }

        // Obtain map data from ArcGIS resource site
        private static async Task DownloadRouteMap()
        {
            // Ensure that the sample manager is initialized, then build the list of sample metadata.
            SampleManager.Current.Initialize();
            BuildSampleInfo();

            // Remove credentials so that they don't interfere with sample data downloading.
            ClearCredentials();

            try
            {
                // Find the sample for the selected item from its name.

                var sampleInfo = _listSampleItems.Where(x => x.FormalName == "MapNavigateRouteReroutingPage").FirstOrDefault();

                // Samples without offline data items skip both the wait page and the download.
                if (sampleInfo.OfflineDataItems != null)
                {
                    // The WaitPage holds this source so the user can cancel. Cancelling surfaces
                    // as the OperationCanceledException caught below.
                    var cancellationSource = new CancellationTokenSource();

                    // Show a modal progress screen that can be used to cancel the download.

                    await Application.Current.MainPage.Navigation.PushModalAsync(new WaitPage(cancellationSource) { Title = sampleInfo.SampleName }, false);

                    // Download the data for the selected sample.
                    await DataManager.EnsureSampleDataPresentURI(sampleInfo, cancellationSource.Token);

                    // This pop runs only after a completed download; the failure paths pop the
                    // wait page in the catch blocks.
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
            }
            catch (OperationCanceledException)
            {
                // Remove the wait screen that may still be present
                await Application.Current.MainPage.Navigation.PopModalAsync(false);
                await Application.Current.MainPage.DisplayAlert("", "Download cancelled", "OK");
            }
            catch (Exception ex)
            {
                // Remove the wait page when the download failed after showing it.
                if (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is WaitPage)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
                await Application.Current.MainPage.DisplayAlert("", "Exception occurred on OnItemTapped. Exception = " + ex, "OK");
            }


        }

        // Obtain map data from ArcGIS resource site
        private static async Task DownloadDemoMap()
        {
            // Ensure that the sample manager is initialized, then build the list of sample metadata.
            SampleManager.Current.Initialize();
            BuildSampleInfo();

            // Remove credentials so that they don't interfere with sample data downloading.
            ClearCredentials();

            try
            {
                // Find the sample for the selected item from its name.

                var sampleInfo = _listSampleItems.Where(x => x.FormalName == "MapNavigateRouteDemoPage").FirstOrDefault();

                // Same flow as DownloadRouteMap, but the download goes through
                // EnsureSampleDataPresent instead of the URI-based variant.
                if (sampleInfo.OfflineDataItems != null)
                {
                    var cancellationSource = new CancellationTokenSource();

                    // Show a modal progress screen that can be used to cancel the download.

                    await Application.Current.MainPage.Navigation.PushModalAsync(new WaitPage(cancellationSource) { Title = sampleInfo.SampleName }, false);

                    // Download the data for the selected sample.
                    await DataManager.EnsureSampleDataPresent(sampleInfo, cancellationSource.Token);

                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
            }
            catch (OperationCanceledException)
            {
                // Remove the wait screen that may still be present
                await Application.Current.MainPage.Navigation.PopModalAsync(false);
                await Application.Current.MainPage.DisplayAlert("", "Download cancelled", "OK");
            }
            catch (Exception ex)
            {
                // Remove the wait page when the download failed after showing it.
                if (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is WaitPage)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
                await Application.Current.MainPage.DisplayAlert("", "Exception occurred on OnItemTapped. Exception = " + ex, "OK");
            }


        }

        /// <summary>
        /// _listSampleItems is left null when no category with this name exists in the tree.
        /// </summary>
        private static void BuildSampleInfo()
        {
            // Get the samples for the category.
            SearchableTreeNode toolkitCategory = SampleManager.Current.FullTree.Items.FirstOrDefault(x => ((SearchableTreeNode)x).Name == _categoryName) as SearchableTreeNode;

            // Create the list of sample metadata.
            _listSampleItems = toolkitCategory?.Items.OfType<SampleInfo>().ToList();
        }

        private static void ClearCredentials()
        {
            // Workaround: clear out any known credentials to prevent exceptions during downloading
            foreach (Credential cred in AuthenticationManager.Current.Credentials)
            {
                AuthenticationManager.Current.RemoveCredential(cred);
            }
        }
    }
}
