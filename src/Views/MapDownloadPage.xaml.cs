using Esri.ArcGISRuntime.Security;
using ZalvoLio.ArcGIS.Managers;
using ZalvoLio.ArcGIS.Models;
using ZalvoLio.ArcGIS.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MapDownloadPage : ContentPage
	{
		/// <summary>
		/// Category node in the sample tree that holds the navigation sample.
		/// </summary>
		private static readonly string _categoryName = "Network analysis";
		/// <summary>
		/// Static and rebuilt by BuildSampleInfo on every click, so it is shared by all page
		/// instances.
		/// </summary>
		private static List<SampleInfo> _listSampleItems;
		public MapDownloadPage()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Async void because it is a button handler; failures within the try are reported as
        /// alerts instead of escaping.
        /// </summary>
        private async void DownloadButton_Clicked(object sender, EventArgs e)
        {
            // Initialize Sample Manager
            SampleManager.Current.Initialize();

            // Build information about the Sample
            MapDownloadPage.BuildSampleInfo();

            // Clear credentials to ensure they are re-challenged throughout Necessary Sample APIs.
            ClearCredentials();

            // Try to download the sample's data.
            try
            {
                // Get Sample Info
                var sample = _listSampleItems.Where(x => x.FormalName == "MapNavigateRouteReroutingPage").FirstOrDefault();
                // Samples without offline data skip the download and the wait page entirely.
                if (sample.OfflineDataItems != null)
                {
                    // Create a cancellation source.
                    var cts = new CancellationTokenSource();

                    // Show a Wait Page.
                    await Application.Current.MainPage.Navigation.PushModalAsync(new WaitPage(cts) { Title = sample.SampleName }, false);

                    // Download the Sample Data.
                    await DataManager.EnsureSampleDataPresent(sample, cts.Token);

                    // Remove the Wait Page
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }
            }
            catch (OperationCanceledException)
            {
                // Remove the Wait Page, as the download's other callers do.
                await Application.Current.MainPage.Navigation.PopModalAsync(false);

                // Display a message.
                await Application.Current.MainPage.DisplayAlert("", "Download cancelled", "OK");
            }
            catch (Exception ex)
            {
                // Remove the Wait Page when the download failed after showing it.
                if (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() is WaitPage)
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync(false);
                }

                await Application.Current.MainPage.DisplayAlert("", "Exception occurred on OnItemTapped. Exception = " + ex.ToString(), "OK");
            }
        }

        private static void BuildSampleInfo()
        {
            // Look at sample creation information
            var samples = SampleManager.Current.FullTree.Items.FirstOrDefault(x => ((SearchableTreeNode)x).Name == _categoryName) as SearchableTreeNode;
            // Stays null when no node with the category name exists.
            _listSampleItems = samples?.Items.OfType<SampleInfo>().ToList();
        }

        /// <summary>
        /// Removes every stored credential so later service requests must authenticate again.
        /// </summary>
        private static void ClearCredentials()
        {
            var credentials = AuthenticationManager.Current.Credentials;
            foreach (var credential in credentials)
            {
                AuthenticationManager.Current.RemoveCredential(credential);
            }
        }
    }
}
