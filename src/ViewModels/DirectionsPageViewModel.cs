/*
 * Shows one block of directions text that arrives as the "id" navigation parameter. OnNavigatedTo
 * turns each literal backslash-r-backslash-n sequence in that text into a real line break before
 * binding it.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Navigation;
using Prism.Services;
using ZalvoLio.Helpers;
using ZalvoLio.Repository;
using System.Runtime.CompilerServices;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Mvvm;
using ZalvoLio.Models;
using Device = Xamarin.Forms.Device;

namespace ZalvoLio.ViewModels
{
    public class DirectionsPageViewModel : ViewModelBase, INavigatedAware, INavigationAware
    {
        private string _directions;
        public string Directions
        {
            get { return _directions; }
            set { SetProperty(ref _directions, value); }
        }

        public DirectionsPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Directions";
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var directions = (parameters["id"]).ToString();
            // Matches the four characters \r\n as written in the text, not actual carriage-return
            // and line-feed characters; "Turn left\r\nPark" becomes two lines.
            Directions = directions.Replace("\\r\\n", Environment.NewLine);
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            
        }
    }
}
