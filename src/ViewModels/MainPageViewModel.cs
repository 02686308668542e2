/*
 * Backs the main page and only sets its title when constructed.
 */
using Prism.Navigation;
using ZalvoLio.Service;

namespace ZalvoLio.ViewModels
{
    public class MainPageViewModel : ViewModelBase
    {
        private IDataService _dataService;

        public MainPageViewModel(INavigationService navigationService) : base(navigationService)
        {
            Title = "Main Page";
        }
    }
}
