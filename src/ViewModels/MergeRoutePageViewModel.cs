/*
 * Lets the user pick one or more stored routes and records the choice in App.RouteNumber or
 * App.MergeRouteNumber. It then downloads the ArcGIS sample data needed by the rerouting map and
 * opens that map page. Routes are loaded once from App.Database when the view model is built, and
 * the merge command reads their IsSelected flags. The sample lookup state is static and is rebuilt
 * on every download.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Security;
using Prism.Commands;
using Prism.Navigation;
using ZalvoLio.ArcGIS.Managers;
using ZalvoLio.ArcGIS.Models;
using ZalvoLio.ArcGIS.Views;
using ZalvoLio.Models;
using Xamarin.Forms;

namespace ZalvoLio.ViewModels
{
    public class MergeRoutePageViewModel : ViewModelBase
    {
        #region implements esri arcGIS navigation
        /// <summary>
        /// Filled by BuildSampleInfo from the category named in _categoryName. It stays null when
        /// that category is missing, which makes the later lookup throw into the general catch.
        /// </summary>
        static List<SampleInfo> _listSampleItems;
        static readonly string _categoryName = "Network analysis";
        #endregion

        private ObservableCollection<Route> _selectableRoute;

        protected INavigationService _navigationService { get; }

        public DelegateCommand<object> OnMergeCommand { get; set; }

        public ObservableCollection<Route> SelectableRoute
        {
            get => _selectableRoute; set
            {
                SetProperty(ref _selectableRoute, value);
            }
        }

        public MergeRoutePageViewModel(INavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
            Title = "Select or Merge Routes";


            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("MergeRoute");

            OnMergeCommand = new DelegateCommand<object>(MergeAsync);

          
            Init();
        }

        /// <summary>
        /// Joins the RouteIDs of selected routes in list order; selecting 4 and 9 gives "4,9". A
        /// single selection becomes the active route and clears any merge list, while several
        /// become the merge list and clear the single route. Demo group logins, compared
        /// case-insensitively, get an alert instead of the download and navigation, but the App
        /// values above are still changed. Selecting nothing only shows an error.
        /// </summary>
        private async void MergeAsync(object obj)
        {
            int intRouteCount = 0;
            string routesNumber = string.Empty;
            foreach (Route route in SelectableRoute)
            {
                if(route.IsSelected)
                {
                    if (intRouteCount==0)
                    {
                        routesNumber=  route.RouteID;
                    }
                    else
                    {
                        routesNumber = routesNumber + "," + route.RouteID;
                    }

                    intRouteCount++;
                    
                }
            }
            if (intRouteCount==1)
            {
                App.MergeRouteNumber = string.Empty;
                App.RouteNumber = routesNumber;
                if (App.GroupId.ToLower() == "demo" || App.GroupId.ToLower() == "hddemo")
                {
                    await Application.Current.MainPage.DisplayAlert("Demo Group", "Merge Routes in not available with the demo group login.", "OK");
                }
                else
                {
                    await MergeRoutes();
                }
            }
            else if (intRouteCount > 1)
            {                
                App.MergeRouteNumber = routesNumber;
                App.RouteNumber = string.Empty;
                if (App.GroupId.ToLower() == "demo" || App.GroupId.ToLower() == "hddemo")
                {
                    await Application.Current.MainPage.DisplayAlert("Demo Group", "Merge Routes in not available with the demo group login.", "OK");
                }
                else
                {
                    await MergeRoutes();
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Error", "You must select 1 or more Routes to Merge.", "OK");
            }
        }
        /// <summary>
        /// Navigation happens even when the download failed or was cancelled, because
        /// DownloadRouteMap handles those cases itself and returns normally. The absolute URI
        /// replaces the navigation stack with the master-detail page.
        /// </summary>
        private async Task MergeRoutes()
        {

           await DownloadRouteMap();
            await _navigationService.NavigateAsync("/CustomMasterDetailPage/NavigationPage/MapNavigateRouteReroutingPage");
        }


        /// <summary>
        /// Order matters: SampleManager must be initialised before BuildSampleInfo reads its tree,
        /// and all stored ArcGIS credentials are removed before the download begins.
        /// </summary>
        private static async Task DownloadRouteMap()
        {

            // Keep track of samples and categories.
            SampleManager.Current.Initialize();
            BuildSampleInfo();

            // Remove ALL credentials.
            ClearCredentials();

            try
            {
                SampleInfo sample = _listSampleItems.Where((x) => x.FormalName == "MapNavigateRouteReroutingPage").FirstOrDefault();
                // Only samples with offline data items trigger a download. The WaitPage receives
                // the same cancellation source whose token is passed to the download.
                if (sample.OfflineDataItems != null)
                {
                    CancellationTokenSource cancellationSource = new CancellationTokenSource();

                    // Push the work-in-progress view
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new WaitPage(cancellationSource) { Title = sample.SampleName }, false);

                    // Download the sample portal item id.
                    await DataManager.EnsureSampleDataPresentURI(sample, cancellationSource.Token);

                    // Remove the work-in-progress view
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
            }
            catch (OperationCanceledException)
            {
                // Remove the work-in-progress view
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync(false);

                // Notify user.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Download cancelled", "OK");
            }
            catch (Exception ex)
            {
                // Remove the wait page when the download failed after showing it.
                if (Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is WaitPage)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
                // The alert shows the full exception text; afterwards the caller still navigates
                // to the map page.
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", "Exception occurred on OnItemTapped. Exception = " + ex, "OK");
            }
        }

        /// <summary>
        /// Looks up the category by exact name and keeps only its SampleInfo children, ignoring
        /// other node types.
        /// </summary>
        private static void BuildSampleInfo()
        {
            // Find the category by name.
            var category = SampleManager.Current.FullTree.Items.FirstOrDefault(x => ((SearchableTreeNode)x).Name == _categoryName) as SearchableTreeNode;

            // Get the list of samples in this category.
            _listSampleItems = category?.Items.OfType<SampleInfo>().ToList();
        }
        private static void ClearCredentials()
        {
            // Get the credentials present.
            var credentials = AuthenticationManager.Current.Credentials;

            // Remove each credential.
            foreach (var credential in credentials)
            {
                AuthenticationManager.Current.RemoveCredential(credential);
            }
        }

        /// <summary>
        /// Blocks on the database call until all routes are read, so the constructor does not
        /// return before SelectableRoute is filled. Each route keeps whatever IsSelected value it
        /// was loaded with.
        /// </summary>
        private void Init()
        {
            SelectableRoute = new ObservableCollection<Route>();
            foreach (Route route in App.Database.GetRoutesAsync().Result)
            {
                SelectableRoute.Add(route);

            }



        }

    }
}
