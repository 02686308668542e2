using ZalvoLio.Models;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    /// <summary>
    /// Looks up the account that a login URL names.
    /// </summary>
    public interface IAccountRepository
    {
        Task<Account> GetItemAsync(string Url);
    }
}
