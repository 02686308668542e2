/*
 * Content page whose constructor only loads its XAML layout and adds no behavior.
 */
using ZalvoLio.ViewModels;
using Xamarin.Forms;

namespace ZalvoLio.Views
{
	public partial class DeliveryPage : ContentPage
	{
		public DeliveryPage()
		{
			// Builds the XAML-declared controls; they stay unset until this call.
			InitializeComponent();
		}


	}


}
