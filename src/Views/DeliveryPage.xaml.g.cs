#pragma warning disable 1591

namespace ZalvoLio.Views {

    public partial class DeliveryPage : global::Xamarin.Forms.ContentPage {

        private void InitializeComponent() {
            var resources = new global::Xamarin.Forms.ResourceDictionary();
            this.Resources = resources;
            resources.Add("inverter", new ZalvoLio.Converters.TmcColorConverter());
            resources.Add("DeliveryDateToDate", new ZalvoLio.Converters.DeliveryDateToDateConverter());

            var homeDeliveryTemplate = new global::Xamarin.Forms.DataTemplate(CreateHomeDeliveryCell);
            resources.Add("homeDeliveryTemplate", homeDeliveryTemplate);
            var tmcDeliveryTemplate = new global::Xamarin.Forms.DataTemplate(new TmcDeliveryTemplate(this).LoadDataTemplate);
            resources.Add("tmcDeliveryTemplate", tmcDeliveryTemplate);
            var singleCopySinglePubTemplate = new global::Xamarin.Forms.DataTemplate(CreateSingleCopySinglePubCell);
            resources.Add("singleCopySinglePubTemplate", singleCopySinglePubTemplate);
            var singleCopyMultiPubTemplate = new global::Xamarin.Forms.DataTemplate(CreateSingleCopyMultiPubCell);
            resources.Add("singleCopyMultiPubTemplate", singleCopyMultiPubTemplate);
            var singleCopyMultiPubTemplateDeliveryPage = new global::Xamarin.Forms.DataTemplate(CreateSingleCopyMultiPubCell);
            resources.Add("singleCopyMultiPubTemplateDeliveryPage", singleCopyMultiPubTemplateDeliveryPage);

            ZalvoLio.Helpers.DeliveryTemplateSelector deliveryTemplateSelector = new ZalvoLio.Helpers.DeliveryTemplateSelector();
            deliveryTemplateSelector.SingleCopySinglePubTemplate = singleCopySinglePubTemplate;
            deliveryTemplateSelector.SingleCopyMultiPubTemplate = singleCopyMultiPubTemplate;
            deliveryTemplateSelector.HomeDeliveryTemplate = homeDeliveryTemplate;
            deliveryTemplateSelector.TmcDeliveryTemplate = tmcDeliveryTemplate;
            resources.Add("deliveryTemplateSelector", deliveryTemplateSelector);

            this.SetValue(global::Prism.Mvvm.ViewModelLocator.AutowireViewModelProperty, true);
            this.SetBinding(global::Xamarin.Forms.Page.TitleProperty, new global::Xamarin.Forms.Binding("Title"));

            global::Xamarin.Forms.ToolbarItem deliveredItem = new global::Xamarin.Forms.ToolbarItem();
            deliveredItem.Name = "Delivered";
            deliveredItem.Order = global::Xamarin.Forms.ToolbarItemOrder.Primary;
            deliveredItem.Text = "Delivered";
            deliveredItem.Priority = 0;
            deliveredItem.SetBinding(global::Xamarin.Forms.MenuItem.CommandProperty, new global::Xamarin.Forms.Binding("NavigateCommand"));
            this.ToolbarItems.Add(deliveredItem);

            global::Xamarin.Forms.Grid Grid0 = new global::Xamarin.Forms.Grid();
            global::Xamarin.Forms.OnPlatform<global::Xamarin.Forms.GridLength> headerHeight = new global::Xamarin.Forms.OnPlatform<global::Xamarin.Forms.GridLength>();
            headerHeight.iOS = new global::Xamarin.Forms.GridLength(30);
            headerHeight.Android = new global::Xamarin.Forms.GridLength(50);
            Grid0.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = headerHeight });
            Grid0.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new global::Xamarin.Forms.GridLength(1) });
            Grid0.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = global::Xamarin.Forms.GridLength.Star });

            global::Xamarin.Forms.Label DeliveryCount = new global::Xamarin.Forms.Label();
            DeliveryCount.SetBinding(global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding("TotalDeliveryText"));
            DeliveryCount.FontSize = global::Xamarin.Forms.Device.GetNamedSize(global::Xamarin.Forms.NamedSize.Large, typeof(global::Xamarin.Forms.Label));
            DeliveryCount.Margin = new global::Xamarin.Forms.Thickness(0, 10, 10, 0);
            DeliveryCount.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
            DeliveryCount.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
            Grid0.Children.Add(DeliveryCount);

            global::Xamarin.Forms.BoxView separator = new global::Xamarin.Forms.BoxView();
            global::Xamarin.Forms.Grid.SetRow(separator, 1);
            global::Xamarin.Forms.Grid.SetColumn(separator, 0);
            separator.BackgroundColor = global::Xamarin.Forms.Color.Black;
            separator.HeightRequest = 1.0;
            separator.VerticalOptions = global::Xamarin.Forms.LayoutOptions.End;
            separator.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
            Grid0.Children.Add(separator);

            global::Xamarin.Forms.ListView MyPageName = new global::Xamarin.Forms.ListView();
            MyPageName.SetBinding(global::Xamarin.Forms.ItemsView<global::Xamarin.Forms.Cell>.ItemsSourceProperty, new global::Xamarin.Forms.Binding("Locations"));
            MyPageName.HasUnevenRows = true;
            MyPageName.ItemTemplate = deliveryTemplateSelector;
            global::Xamarin.Forms.Grid.SetRow(MyPageName, 2);
            MyPageName.ItemSelected += this.MyPageName_ItemSelected;
            Grid0.Children.Add(MyPageName);

            global::Xamarin.Forms.StackLayout StackLayout0 = new global::Xamarin.Forms.StackLayout();
            StackLayout0.HeightRequest = 20.0;
            StackLayout0.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
            global::Xamarin.Forms.Grid.SetRow(StackLayout0, 2);

            global::Xamarin.Forms.ActivityIndicator activityIndicatorDelivery = new global::Xamarin.Forms.ActivityIndicator();
            activityIndicatorDelivery.SetBinding(global::Xamarin.Forms.ActivityIndicator.IsRunningProperty, new global::Xamarin.Forms.Binding("IsBusy"));
            activityIndicatorDelivery.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, new global::Xamarin.Forms.Binding("IsBusy"));
            activityIndicatorDelivery.HeightRequest = 20.0;
            activityIndicatorDelivery.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
            activityIndicatorDelivery.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
            global::Xamarin.Forms.Grid.SetRow(activityIndicatorDelivery, 1);
            activityIndicatorDelivery.Color = global::Xamarin.Forms.Color.Black;
            activityIndicatorDelivery.Scale = 4.0;
            StackLayout0.Children.Add(activityIndicatorDelivery);
            Grid0.Children.Add(StackLayout0);

            global::Xamarin.Forms.Internals.INameScope scope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this);
            if (scope == null)
                scope = new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, scope);
            scope.RegisterName("DeliveryCount", DeliveryCount);
            if (DeliveryCount.StyleId == null)
                DeliveryCount.StyleId = "DeliveryCount";
            scope.RegisterName("MyPageName", MyPageName);
            if (MyPageName.StyleId == null)
                MyPageName.StyleId = "MyPageName";
            this.DeliveryCount = DeliveryCount;
            this.MyPageName = MyPageName;

            this.Content = Grid0;
        }
    }
}

#pragma warning restore 1591
