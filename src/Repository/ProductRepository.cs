/*
 * Downloads the product list for the current company and route from the sync service and saves
 * each product locally. Posting is not supported and always yields false.
 */
using ZalvoLio.Models;
using ZalvoLio.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public class ProductRepository : IProductRepository
    {
        private IDataService _dataService;

        public ProductRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<IEnumerable<Product>> GetItemsAsync(bool all)
        {
            List<Product> Products = new List<Product>();

            // Unlike the other fetches, this URL carries no sync type, so every call requests the
            // same list whatever the value of all.
            var responseData = await _dataService.getDataFromService(
                App.SyncUrl + "/hdapi/product/get/" +
                App.CompanyId + "/" +
                App.RouteNumber + "");

            if (responseData != null)
            {
                // Uses the same unwrapping as the other repositories: trim the outer characters,
                // unescape the quotes and drop the slashes. After a parse failure is logged, the
                // empty list is iterated and nothing is saved.
                responseData = responseData.Remove(responseData.Length - 1);
                responseData = responseData.Remove(0, 1);
                responseData = responseData.Replace("\\\"", "\"");
                responseData = responseData.Replace("/", "");

                try { Products = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Product>>(responseData); }
                catch (Exception ex) { Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); }
            }

            foreach (Product _product in Products)
                await App.Database.SaveProductAsync(_product);

            return Products;
        }

        public Task<bool> PostItemsAsync()
        {
            return Task.FromResult(false);
        }
    }
}
