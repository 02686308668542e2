using Prism.Mvvm;
using Prism.Navigation;

namespace ZalvoLio.ViewModels
{
    /// <summary>
    /// Common base for page view models: title, busy flag and Prism navigation hooks. Every hook is
    /// a no-op until it is overridden.
    /// </summary>
    public class ViewModelBase : BindableBase, INavigationAware, INavigatedAware, IDestructible
    {
        private string _title;

        public string Title
        {
            get => _title;
            // SetProperty raises PropertyChanged only when the value actually changes.
            set => SetProperty(ref _title, value);
        }


        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        protected INavigationService NavigationService { get; private set; }

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        /// <summary>
        /// Will be called when window will lose focus.
        /// </summary>
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Will be called when window will become active (get focus).
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Will be called before window open (or navigation is starting).
        /// </summary>
        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {
        }
        /// <summary>
        /// Prism calls this when the page is removed; override it to release resources.
        /// </summary>
        public virtual void Destroy()
        {
        }
    }
}
