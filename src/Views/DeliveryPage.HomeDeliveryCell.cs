/*
 * Builds in code the list cell for each delivery item: a padded three-row grid whose labels and
 * buttons bind to the item, while the buttons' commands are read from the binding context of the
 * MyPageName element. Row 0 shows the address, row 1 PublicationsAbv, and row 2 three buttons
 * whose parameters are parts of the item or the item itself. The background follows the item's TMC
 * through the converter under the key inverter, taken from the page's resources or else from the
 * application's.
 */
using Xamarin.Forms;

namespace ZalvoLio.Views
{
    public partial class DeliveryPage : ContentPage
    {
        // Item template of the delivery list, builds a new cell for every item
        private object CreateHomeDeliveryCell()
        {
            object inverter;
            // On a miss in the page's dictionary the Application.Current.Resources indexer is
            // used, and it throws KeyNotFoundException if inverter is missing there too.
            if (!Resources.TryGetValue("inverter", out inverter))
                inverter = Application.Current.Resources["inverter"];

            // Local helper for every data label: bold, filling its space, with Text bound to the
            // given property path of the cell's binding context, which the ListView sets to the
            // item the cell shows.
            Label CreateLabel(string path, NamedSize size)
            {
                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(size, typeof(Label)),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            // Rows 0 and 1 are fixed at 50 units, and row 2 is 20 on iOS and 50 on Android. The
            // rows therefore total 120 or 150 units, plus 5 units of padding above and below.
            var grid = new Grid
            {
                Padding = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute)},
                    new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute)},
                    new RowDefinition { Height = new OnPlatform<GridLength>
                        {
                            iOS = new GridLength(20, GridUnitType.Absolute),
                            Android = new GridLength(50, GridUnitType.Absolute)
                        }
                    },
                }, // end RowDefinitions
            };
            // With no Source the binding reads TMC from the cell's binding context, the item, and
            // the converter's result becomes the grid's background colour.
            grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("TMC", converter: (IValueConverter)inverter));

            // Row 0
            var addressLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            CreateLabel("Street1", NamedSize.Large),
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        Children =
                        {
                            CreateLabel("City", NamedSize.Small),
                            CreateLabel("State", NamedSize.Small),
                            CreateLabel("Zip", NamedSize.Small),
                            CreateLabel("DistanceFrom", NamedSize.Small),
                        }
                    },
                }
            };
            Grid.SetRow(addressLayout, 0);
            grid.Children.Add(addressLayout);   // end Row 0

            // Row 1
            var publicationsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            publicationsLabel.SetBinding(Label.TextProperty, "PublicationsAbv");
            Grid.SetColumn(publicationsLabel, 0);

            var publicationsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) },
                },
                Children =
                {
                    publicationsLabel
                },
            };
            Grid.SetRow(publicationsGrid, 1);
            grid.Children.Add(publicationsGrid);   // end Row 1

            // Row 2
            var directionsButton = new Button
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            // Unlike Map and Verify, whose captions are fixed, this button's caption is bound to
            // the item's DirectionCaption.
            directionsButton.SetBinding(Button.TextProperty, "DirectionCaption");
            Grid.SetColumn(directionsButton, 0);
            // Setting the source to MyPageName makes the path BindingContext.OnDirectionsCommand
            // resolve on that element instead of on the item. All three buttons in every row
            // therefore reach the same command objects, and only their parameters come from the
            // item.
            directionsButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnDirectionsCommand", source: MyPageName));
            directionsButton.SetBinding(Button.CommandParameterProperty, "Directions");

            var mapButton = new Button
            {
                Text = "Map",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            Grid.SetColumn(mapButton, 1);
            mapButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnMapCommand", source: MyPageName));
            mapButton.SetBinding(Button.CommandParameterProperty, "GoeLocation");

            var verifyButton = new Button
            {
                Text = "Verify",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
            };
            Grid.SetColumn(verifyButton, 2);
            verifyButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.OnVerifyCommand", source: MyPageName));
            // Path "." binds to the binding context itself, so Verify passes the whole item rather
            // than one of its properties.
            verifyButton.SetBinding(Button.CommandParameterProperty, ".");

            // Star widths 4, 2 and 3 split the row into ninths, giving Directions 4/9, Map 2/9 and
            // Verify 3/9; a 360-unit width gives 160, 80 and 120 units.
            var buttonsGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                },
                Children =
                {
                    directionsButton,
                    mapButton,
                    verifyButton,
                }
            };
            Grid.SetRow(buttonsGrid, 2);
            grid.Children.Add(buttonsGrid);   // end Row 2

            return new ViewCell
            {
                View = grid
            };
        }

    }    // end class


}    // end namespace
