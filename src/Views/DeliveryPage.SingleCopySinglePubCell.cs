/*
 * Builds in code the list cell for one stop: its address, the draw and in/out quantities of its
 * first single-copy delivery, and three command buttons. CreateSingleCopySinglePubCell nests
 * StackLayouts and Grids whose properties bind to the row's item. CreateDetailLabel makes the
 * small bold labels in the city row. GetConverter looks up value converters by key, first in the
 * page's resources and then in the application's. Button commands bind through the page, so the
 * page's BindingContext must expose them, while command parameters come from the row's item.
 */
using Xamarin.Forms;
using ZalvoLio.Behaviors;

namespace ZalvoLio.Views
{
    public partial class DeliveryPage : ContentPage
    {
        /// <summary>
        /// Each call builds a new view tree, so no views are shared between cells. The outer grid
        /// holds the address in row 0, the quantities in row 1 and the buttons in row 2.
        /// </summary>
        private ViewCell CreateSingleCopySinglePubCell()
        {
            var streetLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            // Paths without a source resolve against the cell's BindingContext, which is the list
            // item.
            streetLabel.SetBinding(Label.TextProperty, "Street1");

            var streetRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { streetLabel }
            };

            // Children order sets the left-to-right order: City, State, Zip, DistanceFrom.
            var placeRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    CreateDetailLabel("City"),
                    CreateDetailLabel("State"),
                    CreateDetailLabel("Zip"),
                    CreateDetailLabel("DistanceFrom")
                }
            };

            var address = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { streetRow, placeRow }
            };
            // Row 0 of the outer grid has a fixed height of 50.
            Grid.SetRow(address, 0);

            // Three equal star columns give each column one third of the width. Row 0 holds the
            // product name, row 1 the caption and dates, and row 2 the draw value and the two
            // entries.
            var quantities = new Grid
            {
                Padding = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // Row heights add up to 60 on iOS and 90 on Android. With 5 of padding
                        // above and below, that is 70 and 100, which fits the 80 and 100 row of
                        // the enclosing cell.
                        Height = new OnPlatform<GridLength>
                        {
                            iOS = new GridLength(15),
                            Android = new GridLength(30)
                        }
                    },
                    new RowDefinition
                    {
                        Height = new OnPlatform<GridLength>
                        {
                            iOS = new GridLength(15),
                            Android = new GridLength(15)
                        }
                    },
                    new RowDefinition
                    {
                        Height = new OnPlatform<GridLength>
                        {
                            iOS = new GridLength(30),
                            Android = new GridLength(45)
                        }
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                }
            };
            // The same TMC binding through the "inverter" converter is set on this grid, the cell
            // and the outer grid, so all three layers share one background.
            quantities.SetBinding(VisualElement.BackgroundColorProperty, new Binding("TMC", converter: GetConverter("inverter")));

            var productName = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // The indexer path reads only the first element of SingleCopyDeliveries. Any later
            // deliveries are not shown by this cell.
            productName.SetBinding(Label.TextProperty, "SingleCopyDeliveries[0].ProductName");
            Grid.SetRow(productName, 0);
            Grid.SetColumn(productName, 0);
            // A span of 3 lets the product name use the full width of the grid.
            Grid.SetColumnSpan(productName, 3);
            quantities.Children.Add(productName);

            var drawCaption = new Label
            {
                Text = "Draw",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            Grid.SetRow(drawCaption, 1);
            Grid.SetColumn(drawCaption, 0);
            Grid.SetColumnSpan(drawCaption, 3);
            quantities.Children.Add(drawCaption);

            var dateIn = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            // This date sits in column 1, above the In entry, so each date labels the quantity
            // below it.
            dateIn.SetBinding(Label.TextProperty, new Binding("SingleCopyDeliveries[0].ThisWeekDeliveryIn.DeliveryDate", converter: GetConverter("DeliveryDateToDate")));
            Grid.SetRow(dateIn, 1);
            Grid.SetColumn(dateIn, 1);
            quantities.Children.Add(dateIn);

            var dateOut = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            dateOut.SetBinding(Label.TextProperty, new Binding("SingleCopyDeliveries[0].ThisWeekDeliveryOut.DeliveryDate", converter: GetConverter("DeliveryDateToDate")));
            Grid.SetRow(dateOut, 1);
            Grid.SetColumn(dateOut, 2);
            quantities.Children.Add(dateOut);

            var draw = new Label();
            draw.SetBinding(Label.TextProperty, "SingleCopyDeliveries[0].Draw");
            Grid.SetRow(draw, 2);
            Grid.SetColumn(draw, 0);
            quantities.Children.Add(draw);

            var quantityIn = new Entry
            {
                Keyboard = Keyboard.Numeric
            };
            // Entry.Text binds two-way by default, so typed digits are written back to QuantityIn
            // on the item.
            quantityIn.SetBinding(Entry.TextProperty, "SingleCopyDeliveries[0].ThisWeekDeliveryIn.QuantityIn");
            Grid.SetRow(quantityIn, 2);
            Grid.SetColumn(quantityIn, 1);
            // Both entries share the Entry_Focused handler and each gets its own
            // NumericValidationBehavior instance.
            quantityIn.Focused += Entry_Focused;
            quantityIn.Behaviors.Add(new NumericValidationBehavior());
            quantities.Children.Add(quantityIn);

            var quantityOut = new Entry
            {
                Keyboard = Keyboard.Numeric
            };
            quantityOut.SetBinding(Entry.TextProperty, "SingleCopyDeliveries[0].ThisWeekDeliveryOut.QuantityOut");
            Grid.SetRow(quantityOut, 2);
            Grid.SetColumn(quantityOut, 2);
            quantityOut.Focused += Entry_Focused;
            quantityOut.Behaviors.Add(new NumericValidationBehavior());
            quantities.Children.Add(quantityOut);

            // The single row has the same platform heights as row 1 of the outer grid. Padding 5
            // on the left, right and bottom insets the quantities grid inside it.
            var cell = new Grid
            {
                Padding = new Thickness(5, 0, 5, 5),
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new OnPlatform<GridLength>
                        {
                            iOS = new GridLength(80),
                            Android = new GridLength(100)
                        }
                    }
                },
                Children = { quantities }
            };
            cell.SetBinding(VisualElement.BackgroundColorProperty, new Binding("TMC", converter: GetConverter("inverter")));

            // VerticalOptions Start keeps the cell at the top of row 1 instead of letting it
            // stretch.
            var secondRow = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                Children = { cell }
            };
            Grid.SetRow(secondRow, 1);

            var directionsButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            directionsButton.SetBinding(Button.TextProperty, "DirectionCaption");
            Grid.SetColumn(directionsButton, 0);
            // Because the source is the page, "BindingContext.OnDirectionsCommand" resolves on the
            // page's view model, not on the list item. The parameter binding below has no source,
            // so it reads Directions from the item.
            directionsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnDirectionsCommand", source: this));
            directionsButton.SetBinding(Button.CommandParameterProperty, "Directions");

            var mapButton = new Button
            {
                Text = "Map",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            Grid.SetColumn(mapButton, 1);
            mapButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnMapCommand", source: this));
            // The parameter is read from the item's "GoeLocation" property, spelled as it stands.
            mapButton.SetBinding(Button.CommandParameterProperty, "GoeLocation");

            var verifyButton = new Button
            {
                Text = "Verify",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            Grid.SetColumn(verifyButton, 2);
            verifyButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnVerifyCommand", source: this));
            // The path "." passes the whole item as the parameter.
            verifyButton.SetBinding(Button.CommandParameterProperty, ".");

            // Widths 4:2:4 give Directions and Verify 40% of the width each and Map 20%. For
            // example, 300 units split into 120, 60 and 120.
            var lastRow = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) }
                },
                Children = { directionsButton, mapButton, verifyButton }
            };
            Grid.SetRow(lastRow, 2);

            // Row heights are 50 for the address, 80 on iOS or 100 on Android for the quantities,
            // and 20 on iOS or 50 on Android for the buttons.
            var grid = new Grid
            {
                Padding = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50) },
                    new RowDefinition
                    {
                        Height = new OnPlatform<GridLength>
                        {
                            iOS = new GridLength(80),
                            Android = new GridLength(100)
                        }
                    },
                    new RowDefinition
                    {
                        Height = new OnPlatform<GridLength>
                        {
                            iOS = new GridLength(20),
                            Android = new GridLength(50)
                        }
                    }
                },
                Children = { address, secondRow, lastRow }
            };
            grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("TMC", converter: GetConverter("inverter")));

            return new ViewCell
            {
                View = grid
            };
        }

        /// <summary>
        /// Builds one small bold label bound to the given path on the item, with fill-and-expand
        /// options.
        /// </summary>
        private static Label CreateDetailLabel(string path)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Page resources are searched first, so a page-level converter with the same key overrides
        /// the application one. If the key is absent from both, the application's resource indexer
        /// throws KeyNotFoundException. A resource that is not an IValueConverter fails the cast
        /// with InvalidCastException.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            // Resources can be null when the page defines no dictionary, so the check comes before
            // TryGetValue.
            if (Resources != null && Resources.TryGetValue(key, out object value))
                return (IValueConverter)value;

            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
