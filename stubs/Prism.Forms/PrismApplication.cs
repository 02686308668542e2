// Stand-in for Prism's application base: builds the container, wires view models to views with their
// own navigation service, then lets the app register its types and start.
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    public abstract class PrismApplication : Application
    {
        protected PrismApplication()
        {
            var container = new Container();
            container.Register<IPageDialogService, PageDialogService>();
            ViewModelLocator.ViewModelFactory = (view, type) => container.Resolve(type, new PageNavigationService(container, view as Page));
            NavigationService = new PageNavigationService(container, null);
            RegisterTypes(container);
            OnInitialized();
        }

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
