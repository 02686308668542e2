/*
 * Async contract for route-location-product records, declared with no access modifier, so it is
 * internal to its assembly.
 */
using ZalvoLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    interface IRouteLocationProductRepository
    {
        Task<bool> PostItemsAsync();

        Task<IEnumerable<RouteLocationProduct>> GetItemsAsync(bool all);
    }
}
