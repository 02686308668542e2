/*
 * Async location contract: a parameterless post, a fetch that takes an all flag, and route
 * optimization, where the post and the optimization each return a bool.
 */
using ZalvoLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface ILocationRepository
    {
        Task<bool> PostItemsAsync();

        Task<IEnumerable<Location>> GetItemsAsync(bool all);

        Task<bool> OptimizeRoutes();
    }
}
