/*
 * Builds a list cell in code whose controls bind to the row item: a grid of three rows holds bold
 * address labels, a publications label and three command buttons. Row heights differ by platform
 * through PlatformLength, and CreateBoldLabel makes each address label. The background converter
 * comes from FindResource, which checks page resources before application resources. The buttons'
 * commands are looked up on MyPageName's binding context, while their parameters come from the row
 * item. Each call builds a new cell tree.
 */
using ZalvoLio.Models;
using ZalvoLio.ViewModels;

using Xamarin.Forms;
using ZalvoLio.Controls;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Views
{
    public partial class DeliveryPage : ContentPage
    {
        int BadgeHeight;
        int BadgeWidth;
        ViewCell CreateSingleCopyMultiPubCell()
        {
            // Because the controls use relative binding paths, they pick up the cell's
            // BindingContext, which is the row item.
            var cell = new ViewCell();

            var layout = new Grid { Padding = new Thickness(5) };
            // The background follows the item's TMC value through the converter stored under the
            // "inverter" key.
            layout.SetBinding(VisualElement.BackgroundColorProperty, new Binding("TMC", converter: (IValueConverter)FindResource("inverter")));
            // Rows are 50/80/20 units on iOS and 50/100/50 on Android; only the first row is the
            // same on every platform.
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            layout.RowDefinitions.Add(new RowDefinition { Height = PlatformLength(80, 100) });
            layout.RowDefinitions.Add(new RowDefinition { Height = PlatformLength(20, 50) });

            // Address block
            var addressStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Grid.SetRow is an attached property, so it can be set before the child is added to
            // the outer grid.
            Grid.SetRow(addressStack, 0);

            var streetStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The address labels all go through CreateBoldLabel, so they differ only in the bound
            // path and the font size.
            streetStack.Children.Add(CreateBoldLabel("Street1", NamedSize.Large));
            addressStack.Children.Add(streetStack);

            var cityStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            cityStack.Children.Add(CreateBoldLabel("City", NamedSize.Small));
            cityStack.Children.Add(CreateBoldLabel("State", NamedSize.Small));
            cityStack.Children.Add(CreateBoldLabel("Zip", NamedSize.Small));
            cityStack.Children.Add(CreateBoldLabel("DistanceFrom", NamedSize.Small));
            addressStack.Children.Add(cityStack);

            // The address block, the publications grid and the button grid are placed in rows 0, 1
            // and 2 of the outer grid.
            layout.Children.Add(addressStack);

            // Publications
            var publicationsGrid = new Grid { VerticalOptions = LayoutOptions.Start };
            Grid.SetRow(publicationsGrid, 1);
            // Only row 0 is filled, because the label below has no Grid.SetRow; rows 1 and 2 still
            // reserve height.
            publicationsGrid.RowDefinitions.Add(new RowDefinition { Height = PlatformLength(15, 30) });
            publicationsGrid.RowDefinitions.Add(new RowDefinition { Height = PlatformLength(15, 15) });
            publicationsGrid.RowDefinitions.Add(new RowDefinition { Height = PlatformLength(30, 45) });
            publicationsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var publicationsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            publicationsLabel.SetBinding(Label.TextProperty, new Binding("PublicationsAbv"));
            Grid.SetColumn(publicationsLabel, 0);
            publicationsGrid.Children.Add(publicationsLabel);

            layout.Children.Add(publicationsGrid);

            // Actions
            var buttonGrid = new Grid { VerticalOptions = LayoutOptions.Start };
            Grid.SetRow(buttonGrid, 2);
            // With star widths of 4:2:3, a 270-unit-wide grid gives the three buttons 120, 60 and
            // 90 units.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            var directionsButton = new Button { FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)) };
            directionsButton.SetBinding(Button.TextProperty, new Binding("DirectionCaption"));
            // The source is MyPageName, so "BindingContext.OnDirectionsCommand" resolves on that
            // element's context rather than on the row item; only the parameter comes from the
            // item.
            directionsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnDirectionsCommand", source: MyPageName));
            directionsButton.SetBinding(Button.CommandParameterProperty, new Binding("Directions"));
            Grid.SetColumn(directionsButton, 0);
            buttonGrid.Children.Add(directionsButton);

            var mapButton = new Button { Text = "Map", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)) };
            mapButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnMapCommand", source: MyPageName));
            mapButton.SetBinding(Button.CommandParameterProperty, new Binding("GoeLocation"));
            Grid.SetColumn(mapButton, 1);
            buttonGrid.Children.Add(mapButton);

            var verifyButton = new Button { Text = "Verify SC", FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)) };
            verifyButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnVerifyCommand", source: MyPageName));
            // The "." path passes the whole row item as the command parameter.
            verifyButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
            Grid.SetColumn(verifyButton, 2);
            buttonGrid.Children.Add(verifyButton);

            layout.Children.Add(buttonGrid);

            cell.View = layout;
            return cell;
        }

        /// <summary>
        /// This is static, so it relies only on its arguments; the binding's source is left to
        /// whatever context the label inherits.
        /// </summary>
        static Label CreateBoldLabel(string path, NamedSize size)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(size, typeof(Label)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            label.SetBinding(Label.TextProperty, new Binding(path));
            return label;
        }

        /// <summary>
        /// Picks the iOS or Android height. On any other platform it returns default(GridLength),
        /// which is an absolute length of 0, so that row collapses.
        /// </summary>
        static GridLength PlatformLength(double iOS, double android)
        {
            if (Device.RuntimePlatform == Device.iOS)
                return new GridLength(iOS);
            if (Device.RuntimePlatform == Device.Android)
                return new GridLength(android);
            return default(GridLength);
        }

        /// <summary>
        /// The page's own dictionary wins, and the application dictionary is the fallback. If the
        /// key is in neither, the method returns null.
        /// </summary>
        object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            // The reset matters because a failed TryGetValue on the page leaves value unset for
            // the fallback path.
            value = null;
            if (Application.Current != null && Application.Current.Resources != null)
                Application.Current.Resources.TryGetValue(key, out value);
            return value;
        }
    }
}
