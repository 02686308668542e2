/*
 * Page whose constructor only loads the controls its XAML markup declares.
 */
using Xamarin.Forms;

namespace ZalvoLio.Views
{
	public partial class MainPage : ContentPage
	{
		public MainPage()
		{
			InitializeComponent();
		}
	}
}
