/*
 * Builds, in code, the list cell for one delivery item: a three-row grid whose background color is
 * bound through a converter looked up by key, with address labels in the top row, a publications
 * label in the middle row and three buttons in the bottom row. Labels and button parameters bind
 * to the item in the cell's binding context, while button commands bind to the binding context of
 * an element found by name. Both lookups walk the parent values given to the constructor in order,
 * and resource lookup falls back to the application's resources. Each call to LoadDataTemplate
 * returns a new cell, so one instance can produce cells for every row.
 */
using Xamarin.Forms;

namespace ZalvoLio.Views
{
    public partial class DeliveryPage : ContentPage
    {
        private sealed class TmcDeliveryTemplate
        {
            /// <summary>
            /// The elements a cell looks through for resources and names, nearest first.
            /// </summary>
            private readonly object[] parentValues;

            /// <summary>
            /// The array is stored as given; a null array is allowed because both lookup methods
            /// check for it, and a call with no arguments yields an empty array.
            /// </summary>
            internal TmcDeliveryTemplate(params object[] parentValues)
            {
                this.parentValues = parentValues;
            }

            /// <summary>
            /// Every call creates a new element tree, so no control is shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                var cellGrid = new Grid
                {
                    Padding = new Thickness(5)
                };
                // If no "inverter" resource is found, or it is not an IValueConverter, the cast
                // gives null and the binding is created with no converter, so TMC is applied
                // unconverted.
                cellGrid.SetBinding(VisualElement.BackgroundColorProperty,
                                    new Binding("TMC", converter: FindResource("inverter") as IValueConverter));

                // The rows are 50, 50 and then 20 on iOS or 50 on Android; the OnPlatform value is
                // converted to a GridLength when assigned to the row height.
                var bottomRowHeight = new OnPlatform<GridLength>
                {
                    iOS = 20,
                    Android = 50
                };
                cellGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
                cellGrid.RowDefinitions.Add(new RowDefinition { Height = 50 });
                cellGrid.RowDefinitions.Add(new RowDefinition { Height = bottomRowHeight });

                var addressStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Row indices 0, 1 and 2 match the three row definitions above; the attached row
                // takes effect once the stack is added to the grid.
                Grid.SetRow(addressStack, 0);

                var streetStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                streetStack.Children.Add(CreateBoldLabel("Street1", NamedSize.Large));
                addressStack.Children.Add(streetStack);

                var cityStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // City, State, Zip and DistanceFrom sit side by side in one horizontal row, all in
                // small bold text.
                cityStack.Children.Add(CreateBoldLabel("City", NamedSize.Small));
                cityStack.Children.Add(CreateBoldLabel("State", NamedSize.Small));
                cityStack.Children.Add(CreateBoldLabel("Zip", NamedSize.Small));
                cityStack.Children.Add(CreateBoldLabel("DistanceFrom", NamedSize.Small));
                addressStack.Children.Add(cityStack);

                cellGrid.Children.Add(addressStack);

                var publicationsGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(publicationsGrid, 1);
                // A single star column gives the label the full width, so it can center across the
                // row.
                publicationsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var publicationsLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                publicationsLabel.SetBinding(Label.TextProperty, "PublicationsAbv");
                Grid.SetColumn(publicationsLabel, 0);
                publicationsGrid.Children.Add(publicationsLabel);

                cellGrid.Children.Add(publicationsGrid);

                var buttonGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(buttonGrid, 2);
                // Star widths split the space 4:2:3; for example, 270 units of width before
                // spacing gives columns of 120, 60 and 90.
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

                var directionsButton = new Button
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
                };
                directionsButton.SetBinding(Button.TextProperty, "DirectionCaption");
                Grid.SetColumn(directionsButton, 0);
                // The source is the named element rather than the row's item, so the path reads
                // the command from that element's BindingContext while the parameter still comes
                // from the item.
                directionsButton.SetBinding(Button.CommandProperty,
                                            new Binding("BindingContext.OnDirectionsCommand", source: FindReference("MyPageName")));
                directionsButton.SetBinding(Button.CommandParameterProperty, "Directions");
                buttonGrid.Children.Add(directionsButton);

                var mapButton = new Button
                {
                    Text = "Map",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
                };
                Grid.SetColumn(mapButton, 1);
                mapButton.SetBinding(Button.CommandProperty,
                                     new Binding("BindingContext.OnMapCommand", source: FindReference("MyPageName")));
                mapButton.SetBinding(Button.CommandParameterProperty, "GoeLocation");
                buttonGrid.Children.Add(mapButton);

                var verifyButton = new Button
                {
                    Text = "Verify",
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button))
                };
                Grid.SetColumn(verifyButton, 2);
                verifyButton.SetBinding(Button.CommandProperty,
                                        new Binding("BindingContext.OnVerifyCommand", source: FindReference("MyPageName")));
                // The "." path passes the whole row item, not one of its properties, as the
                // command parameter.
                verifyButton.SetBinding(Button.CommandParameterProperty, ".");
                buttonGrid.Children.Add(verifyButton);

                cellGrid.Children.Add(buttonGrid);

                cell.View = cellGrid;
                return cell;
            }

            /// <summary>
            /// Bold, fill-and-expand label whose Text binds to the given path on the cell's binding
            /// context, at the platform's named font size.
            /// </summary>
            private static Label CreateBoldLabel(string path, NamedSize size)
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

            /// <summary>
            /// Returns the first match in the Resources of any VisualElement in parentValues,
            /// nearest first, skipping values that are not visual elements; then tries the
            /// application's resources, and returns null if neither has the key or no application
            /// exists.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var value in parentValues)
                    {
                        if (value is VisualElement element &&
                            element.Resources != null &&
                            element.Resources.TryGetValue(key, out var resource))
                        {
                            return resource;
                        }
                    }
                }

                if (Application.Current?.Resources != null &&
                    Application.Current.Resources.TryGetValue(key, out var appResource))
                {
                    return appResource;
                }

                return null;
            }

            /// <summary>
            /// Searches the name scope of each Element in parentValues in order and returns the
            /// first non-null result; returns null when parentValues is null or no element knows
            /// the name.
            /// </summary>
            private object FindReference(string name)
            {
                if (parentValues == null)
                {
                    return null;
                }

                foreach (var value in parentValues)
                {
                    if (value is Element element)
                    {
                        var found = element.FindByName<object>(name);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }

                return null;
            }
        }
    }
}
