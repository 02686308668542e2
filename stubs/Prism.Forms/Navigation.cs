// Stand-in for Prism.Navigation: navigation by registered page names ("/A/NavigationPage/B?id=1"),
// with the view models' navigation hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters
    {
        object this[string key] { get; }

        bool ContainsKey(string key);
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
        public NavigationParameters(string query = null)
        {
            foreach (var pair in (query ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                this[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
        }

        public new object this[string key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);

        Task NavigateAsync(Uri uri);
    }

    /// <summary>
    /// A page's own navigation service. An address that starts with '/' replaces the root; else a
    /// master-detail page replaces its detail, a page in a NavigationPage pushes onto it, and any
    /// other page pushes the new pages modally. A master-detail page takes the next page as its
    /// detail, a NavigationPage as its root.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        readonly Container container;
        readonly Page page;

        public PageNavigationService(Container container, Page page)
        {
            this.container = container;
            this.page = page;
        }

        public Task NavigateAsync(string name) => NavigateAsync(new Uri(name, UriKind.RelativeOrAbsolute));

        /// <summary>
        /// Any exception thrown while resolving or showing the pages propagates out of this task,
        /// whereas Prism's NavigateAsync returns an INavigationResult that carries the exception.
        /// </summary>
        public async Task NavigateAsync(Uri uri)
        {
            var address = uri.OriginalString;
            var app = Application.Current;
            var leaving = CurrentPage(app);
            var segments = address.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Split(new[] { '?' }, 2))
                .Select(p => (page: container.ResolvePage(p[0]), parameters: new NavigationParameters(p.Length > 1 ? p[1] : null)))
                .ToList();
            foreach (var segment in segments)
            {
                // As Prism does, a page whose view model is not wired yet gets it by naming convention.
                if (segment.page.BindingContext == null)
                    ViewModelLocator.SetAutowireViewModel(segment.page, true);
                if (segment.page is NavigationPage stack)
                    stack.Popped += OnPopped;
                Notify<INavigationAware>(segment.page, a => a.OnNavigatingTo(segment.parameters));
            }
            for (var i = 0; i < segments.Count - 1; i++)
                await Attach(segments[i].page, segments[i + 1].page);

            var first = segments[0].page;
            var removed = new List<Page>();
            if (address.StartsWith("/") || page == null || app.MainPage == null)
            {
                removed.AddRange(Tree(app.MainPage));
                while (app.MainPage?.Navigation.ModalStack.Count > 0)
                    removed.AddRange(Tree(await app.MainPage.Navigation.PopModalAsync(false)));
                app.MainPage = first;
            }
            else if (page is FlyoutPage flyout)
            {
                removed.AddRange(Tree(flyout.Detail));
                flyout.Detail = first;
                flyout.IsPresented = false;
            }
            else if (page.Parent is NavigationPage navigation && !(first is NavigationPage))
            {
                foreach (var segment in segments)
                    await navigation.PushAsync(segment.page, false);
            }
            else
            {
                await page.Navigation.PushModalAsync(first, false);
            }

            if (leaving != null)
                Notify<INavigatedAware>(leaving, a => a.OnNavigatedFrom(new NavigationParameters()));
            foreach (var gone in removed)
                Notify<IDestructible>(gone, d => d.Destroy());
            foreach (var segment in segments)
                Notify<INavigatedAware>(segment.page, a => a.OnNavigatedTo(segment.parameters));
        }

        /// <summary>Going back: the page left is told and destroyed, the page shown again is told.</summary>
        static void OnPopped(object sender, NavigationEventArgs e)
        {
            Notify<INavigatedAware>(e.Page, a => a.OnNavigatedFrom(new NavigationParameters()));
            Notify<IDestructible>(e.Page, d => d.Destroy());
            Notify<INavigatedAware>(((NavigationPage)sender).CurrentPage, a => a.OnNavigatedTo(new NavigationParameters()));
        }

        static async Task Attach(Page parent, Page child)
        {
            if (parent is FlyoutPage flyout)
                flyout.Detail = child;
            else if (parent is NavigationPage navigation)
                await navigation.PushAsync(child, false);
            else
                await parent.Navigation.PushModalAsync(child, false);
        }

        /// <summary>The page the user sees: the top modal page, else the shown page inside the main page.</summary>
        public static Page CurrentPage(Application app)
        {
            var current = app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;
            while (true)
            {
                if (current is FlyoutPage flyout)
                    current = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                else if (current is NavigationPage navigation && navigation.CurrentPage != null)
                    current = navigation.CurrentPage;
                else
                    return current;
            }
        }

        /// <summary>A page and every page it holds.</summary>
        public static IEnumerable<Page> Tree(Page root)
        {
            if (root == null)
                yield break;
            yield return root;
            IEnumerable<Page> children = root is FlyoutPage flyout ? new[] { flyout.Flyout, flyout.Detail }
                : root is NavigationPage navigation ? navigation.Navigation.NavigationStack
                : Enumerable.Empty<Page>();
            foreach (var child in children.ToList())
                foreach (var page in Tree(child))
                    yield return page;
        }

        static void Notify<T>(Page target, Action<T> action) where T : class
        {
            if (target is T aware)
                action(aware);
            if (target.BindingContext is T context && !ReferenceEquals(context, target))
                action(context);
        }
    }
}
