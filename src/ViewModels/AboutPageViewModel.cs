/*
 * Sets the page title to "About"; everything else comes from ViewModelBase.
 */
using Prism.Navigation;

namespace ZalvoLio.ViewModels
{
	public class AboutPageViewModel : ViewModelBase
	{
		public AboutPageViewModel(INavigationService navigationService)
			: base(navigationService)
		{
			Title = "About";
		} 

	}
}
