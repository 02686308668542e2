/*
 * Holds two shared lists of delivery locations as bindable properties, so views bound to them are
 * notified when either list is replaced.
 */
using System.Collections.ObjectModel;
using Prism.Mvvm;
using ZalvoLio.Models;

namespace ZalvoLio.Helpers
{
    public class Globals : BindableBase
    {
        private ObservableCollection<DeliveryLocation> _locationsBackground;
        private ObservableCollection<DeliveryLocation> _locations;

        /// <summary>
        /// SetProperty notifies only when a different collection is assigned, not on edits inside
        /// it.
        /// </summary>
        public ObservableCollection<DeliveryLocation> LocationsBackground
        {
            get { return _locationsBackground; }
            set { SetProperty(ref _locationsBackground, value); }
        }

        public ObservableCollection<DeliveryLocation> Locations
        {
            get { return _locations; }
            set { SetProperty(ref _locations, value); }
        }

    }
}
