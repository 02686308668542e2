// The stand-in phone: does the platform head's part (platform, services, preferences, `new App()`), shows
// the current screen as text and carries out the user's commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Plugin.Geolocator;
using Prism.Navigation;
using Syncfusion.SfDataGrid.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
using ZalvoLio;
using ZalvoLio.Interfaces;
using ZalvoLio.Repository;
using ZalvoLio.Service;

namespace Phone
{
    public class PhoneHost
    {
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly List<(string row, Element element, object item, ListView list, Cell cell)> controls = new List<(string, Element, object, ListView, Cell)>();
        readonly CloseApplication closer = new CloseApplication();
        Page shown;

        public PhoneHost(string[] args)
        {
            var ios = args.Contains("--ios");
            // A new phone: its own location sensor, permission answers and network.
            CrossGeolocator.Device = new DeviceGeolocator();
            Plugin.Permissions.CrossPermissions.Current = new Plugin.Permissions.DevicePermissions();
            Connectivity.NetworkAccess = args.Contains("--offline") ? NetworkAccess.None : NetworkAccess.Internet;
            Platform = new PhonePlatform(ios ? Device.iOS : Device.Android);
            Device.PlatformServices = Platform;
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(Platform);
            DependencyService.RegisterSingleton<ICloseApplication>(closer);
            if (ios)
                DependencyService.RegisterSingleton<ILocationTracker>(new LocationTracker());
            else
                DependencyService.RegisterSingleton<IAndroidService>(AndroidService);
            closer.Closed += () => Closed = true;
            foreach (var pair in args.Where(a => a.Contains('=')).Select(a => a.Split('=', 2)))
                Preferences.Set(pair[0], pair[1]);
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));
        }

        public PhonePlatform Platform { get; }

        public AndroidService AndroidService { get; } = new AndroidService();

        public App App { get; private set; }

        public bool Closed { get; private set; }

        /// <summary>Starts the app as a platform head does, and returns the first screen.</summary>
        public string Start()
        {
            App = new App();
            return Show();
        }

        /// <summary>The page the user sees: the top modal page, else the shown page inside the main page.</summary>
        public Page CurrentPage => PageNavigationService.CurrentPage(App);

        /// <summary>Carries out one command line and returns the screen after it.</summary>
        public string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Show();
            var rest = string.Join(' ', words.Skip(1));
            string note = null;
            Platform.RunPending();
            switch (words[0].ToLowerInvariant())
            {
                case "show": break;
                case "quit": Closed = true; return string.Empty;
                case "tap": note = Tap(rest); break;
                case "type": note = Type(words.Skip(1).ToArray()); break;
                case "select": note = Select(rest); break;
                case "pick": note = Pick(rest); break;
                case "menu": note = Menu(); break;
                case "back": note = Back(); break;
                case "ok": note = Answer(true); break;
                case "cancel": note = Answer(false); break;
                case "wait": Platform.Wait(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture))); break;
                case "gps":
                    CrossGeolocator.Device.MoveTo(double.Parse(words[1], CultureInfo.InvariantCulture), double.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "offline": Connectivity.NetworkAccess = NetworkAccess.None; break;
                case "online": Connectivity.NetworkAccess = NetworkAccess.Internet; break;
                default: note = "unknown command: " + words[0]; break;
            }
            Platform.RunPending();
            return (note == null ? string.Empty : "(" + note + ")\n") + Show();
        }

        /// <summary>The current screen as text.</summary>
        public string Show()
        {
            Platform.RunPending();
            if (Closed)
                return "(the app has closed)\n";
            // Here the host itself marks pages platform-enabled and sends Appearing and
            // Disappearing, and only when Show finds a different current page. On a device the
            // Xamarin.Forms renderers do this as pages are displayed.
            foreach (var page in AllPages())
                page.IsPlatformEnabled = true;
            var current = CurrentPage;
            if (current != shown)
            {
                shown?.SendDisappearing();
                shown = current;
                current?.SendAppearing();
                Platform.RunPending();
            }
            controls.Clear();
            var text = new StringBuilder();
            if (current == null)
                return "(no page)\n";
            text.AppendLine("== " + current.Title + " ==");
            if (current.ToolbarItems.Count > 0)
                text.AppendLine("toolbar: " + string.Join(" ", current.ToolbarItems.Select(t => "[" + t.Text + "]")));
            var lines = new List<string>();
            Render(current is ContentPage content ? content.Content : current, null, lines);
            foreach (var line in lines.Where(l => l.Trim().Length > 0))
                text.AppendLine(line);
            foreach (var alert in alerts)
                text.AppendLine("ALERT " + alert.Title + ": " + alert.Message + " [" + (alert.Accept != null ? alert.Accept + "] [" : string.Empty) + alert.Cancel + "]");
            return text.ToString();
        }

        IEnumerable<Page> AllPages() =>
            App.MainPage == null ? Enumerable.Empty<Page>() : new[] { App.MainPage }.Concat(App.MainPage.Navigation.ModalStack).SelectMany(PageNavigationService.Tree);

        void Render(Element element, string row, List<string> lines)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            void Add(string text)
            {
                controls.Add((row, element, null, null, null));
                if (text != null)
                    lines.Add(text);
            }
            switch (element)
            {
                case Label label: Add(label.Text); break;
                case Entry entry:
                    if (entry.StyleId == null && entry.Placeholder == null)
                        entry.StyleId = "entry" + (controls.Count(c => c.row == row && c.element is Entry) + 1);
                    Add("[" + EntryName(entry) + ": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text) + "]"); break;
                case Button button: Add("[" + button.Text + "]"); break;
                case ActivityIndicator indicator: if (indicator.IsRunning) Add("(working...)"); break;
                case SfCheckBox check: Add((check.IsChecked ? "[x] " : "[ ] ") + check.Text); break;
                case CheckBox check: Add(check.IsChecked ? "[x]" : "[ ]"); break;
                case Picker picker:
                    Add("picker " + picker.Title + ":");
                    for (var i = 0; i < picker.Items.Count; i++)
                        lines.Add((i == picker.SelectedIndex ? "  * " : "    ") + i + " " + picker.Items[i]);
                    break;
                case Map map: Add(null); RenderMap(map, lines); break;
                case SfDataGrid grid:
                    Add("grid: " + string.Join(" | ", grid.Columns));
                    foreach (var values in grid.Rows)
                        lines.Add("  " + string.Join(" | ", values.Select(v => v?.ToString() ?? string.Empty)));
                    break;
                case ListView list: RenderList(list, row, lines); break;
                case ScrollView scroll: Render(scroll.Content, row, lines); break;
                case ContentView view: Render(view.Content, row, lines); break;
                case Layout<View> layout:
                    foreach (var child in layout.Children)
                        Render(child, row, lines);
                    break;
            }
        }

        void RenderMap(Map map, List<string> lines)
        {
            var centre = map.VisibleRegion == null ? "" : " at " + map.VisibleRegion.Center;
            lines.Add("map (" + map.MapType + ")" + centre);
            foreach (var pin in map.Pins)
                lines.Add("  pin " + pin.Label + ", " + pin.Address + " (" + pin.Position + ")");
            foreach (var element in map.MapElements)
                lines.Add("  " + element.GetType().Name.ToLowerInvariant() + ": " + string.Join(" -> ", element.Geopath.Select(p => "(" + p + ")")));
            if (!map.IsShowingUser)
                return;
            var position = CrossGeolocator.Current.IsGeolocationEnabled ? CrossGeolocator.Current.GetPositionAsync().Result : null;
            lines.Add("  my location: " + (position != null ? "(" + position.Latitude + ", " + position.Longitude + ")" : "unknown"));
        }

        void RenderList(ListView list, string row, List<string> lines)
        {
            var index = 0;
            foreach (var item in list.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                index++;
                var key = row == null ? index.ToString() : row + "." + index;
                var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                // Each Show builds fresh cells from the item template for every item, with no
                // recycling. On a device, a ListView creates cells only for rows on screen and
                // reuses or keeps them.
                var content = template?.CreateContent();
                var cell = content as Cell ?? new TextCell { Text = item?.ToString() };
                cell.BindingContext = item;
                cell.Parent = list;
                controls.Add((key, list, item, list, cell));
                var cellLines = new List<string>();
                if (cell is ViewCell viewCell)
                    Render(viewCell.View, key, cellLines);
                else if (cell is TextCell textCell)
                    cellLines.Add(textCell.Text);
                lines.Add((row == null ? "" : "  ") + key + ". " + string.Join(" | ", cellLines.Where(l => !string.IsNullOrWhiteSpace(l) && !l.StartsWith("  ")).Select(l => l.Trim())));
                lines.AddRange(cellLines.Where(l => l.StartsWith("  ")));
            }
        }

        static string EntryName(Entry entry) => entry.StyleId ?? entry.Placeholder ?? "entry";

        IEnumerable<T> Controls<T>(string row) => controls.Where(c => c.row == row && c.list == null).Select(c => c.element).OfType<T>();

        string Tap(string target)
        {
            var (row, name) = SplitRow(target);
            var button = Controls<Button>(row).FirstOrDefault(b => string.Equals(b.Text, name, StringComparison.OrdinalIgnoreCase));
            if (button != null)
            {
                // Only Clicked and the button's command fire here; the Pressed and Released events
                // that a touch raises on a device do not.
                button.SendClicked();
                return null;
            }
            var check = Controls<SfCheckBox>(row).FirstOrDefault(c => name.Length == 0 || string.Equals(c.Text, name, StringComparison.OrdinalIgnoreCase));
            if (check != null)
            {
                check.IsChecked = !check.IsChecked;
                return null;
            }
            var item = row == null ? CurrentPage?.ToolbarItems.FirstOrDefault(t => string.Equals(t.Text, name, StringComparison.OrdinalIgnoreCase)) : null;
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return null;
            }
            return "nothing to tap: " + target;
        }

        string Type(string[] words)
        {
            var row = words.Length > 2 && char.IsDigit(words[0][0]) ? words[0] : null;
            var rest = row == null ? words : words.Skip(1).ToArray();
            var entry = Controls<Entry>(row).FirstOrDefault(e => string.Equals(EntryName(e), rest[0], StringComparison.OrdinalIgnoreCase));
            if (entry == null)
                return "no entry " + rest[0];
            // The whole text is set in one step, so TextChanged fires once rather than per
            // keystroke. Completed, which a device raises when the user presses return, is never
            // raised here.
            entry.Text = string.Join(' ', rest.Skip(1));
            return null;
        }

        string Select(string row)
        {
            var found = controls.FirstOrDefault(c => c.list != null && c.row == row);
            if (found.list == null)
                return "no row " + row;
            var index = found.list.ItemsSource.Cast<object>().ToList().IndexOf(found.item);
            found.list.NotifyRowTapped(index, found.cell);
            return null;
        }

        string Pick(string index)
        {
            var picker = Controls<Picker>(null).FirstOrDefault();
            if (picker == null)
                return "no picker";
            picker.SelectedIndex = int.Parse(index, CultureInfo.InvariantCulture);
            return null;
        }

        string Menu()
        {
            var flyout = App.MainPage as FlyoutPage;
            if (flyout == null)
                return "no menu";
            flyout.IsPresented = !flyout.IsPresented;
            return null;
        }

        string Back()
        {
            if (App.MainPage.Navigation.ModalStack.Count > 0)
            {
                App.MainPage.Navigation.PopModalAsync();
                return null;
            }
            var navigation = AllPages().OfType<NavigationPage>().FirstOrDefault(n => n.Navigation.NavigationStack.Contains(CurrentPage));
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1)
            {
                navigation.PopAsync();
                return null;
            }
            if (App.MainPage is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return null;
            }
            return "nothing to go back to";
        }

        string Answer(bool accept)
        {
            if (alerts.Count == 0)
                return "no alert";
            var alert = alerts[alerts.Count - 1];
            alerts.Remove(alert);
            alert.SetResult(accept && alert.Accept != null);
            return null;
        }

        static (string row, string name) SplitRow(string target)
        {
            var parts = target.Split(' ', 2);
            if (parts[0].Length > 0 && char.IsDigit(parts[0][0]))
                return (parts[0], parts.Length > 1 ? parts[1] : string.Empty);
            return (null, target);
        }
    }
}
