// Stand-in for Prism.Services.IPageDialogService: alerts shown on the page the user sees.
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }

    public class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return PageNavigationService.CurrentPage(Application.Current).DisplayAlert(title, message, cancelButton);
        }
    }
}
