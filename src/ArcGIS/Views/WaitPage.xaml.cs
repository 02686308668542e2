/*
 * Page whose DownloadCancelled handler cancels a token source supplied by the creator, so work
 * watching that token can stop.
 */
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.ArcGIS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitPage : ContentPage
    {
        CancellationTokenSource _cancellationTokenSource;

        public WaitPage(CancellationTokenSource cancellation)
        {
            InitializeComponent();
            _cancellationTokenSource = cancellation;
        }

        void DownloadCancelled(object sender, EventArgs e)
        {
            // Passing true makes the first exception from a registered callback propagate
            // immediately, skipping the remaining callbacks.
            _cancellationTokenSource.Cancel(true);
        }
    }
}
