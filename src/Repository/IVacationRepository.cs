/*
 * Read-only async vacation contract: one fetch that takes an all flag, with no post.
 */
using ZalvoLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface IVacationRepository
    {
        Task<IEnumerable<Vacation>> GetItemsAsync(bool all);
    }
}
