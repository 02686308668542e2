/*
 * Requests the sync endpoint for the current company, device and route and returns the raw
 * response text unparsed, or null if the data service yields null.
 */
using ZalvoLio.Service;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public class SyncTimeRepository : ISyncTimeRepository
    {
        private IDataService _dataService;

        public SyncTimeRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<string> GetAsync()
        {
            return await _dataService.getDataFromService(
                App.SyncUrl + "/hdapi/sync/get/" +
                App.CompanyId + "/" +
                App.DeviceId + "/" +
                App.RouteNumber);
        }
    }
}
