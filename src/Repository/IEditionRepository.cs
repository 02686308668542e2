/*
 * Async edition contract: a parameterless post returning a bool, and a fetch that takes an all
 * flag.
 */
using ZalvoLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface IEditionRepository
    {
        Task<bool> PostItemsAsync();

        Task<IEnumerable<Edition>> GetItemsAsync(bool all);
    }
}
