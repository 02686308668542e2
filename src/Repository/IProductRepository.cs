/*
 * Async product contract: a parameterless post returning a bool, and a fetch that takes an all
 * flag.
 */
using ZalvoLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface IProductRepository
    {
        Task<bool> PostItemsAsync();

        Task<IEnumerable<Product>> GetItemsAsync(bool all);
    }
}
