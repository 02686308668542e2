/*
 * Async delivery contract: a parameterless post returning a bool, and a fetch that takes an all
 * flag.
 */
using ZalvoLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface IDeliveryRepository
    {
        Task<bool> PostItemsAsync();

        Task<IEnumerable<Delivery>> GetItemsAsync(bool all);
    }
}
