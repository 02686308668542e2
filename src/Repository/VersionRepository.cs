/*
 * Posts one version record to the sync service as a single-item list inside a VersionSync,
 * together with Login credentials read from preferences. It returns the data service's success
 * flag.
 */
using ZalvoLio.Models;
using ZalvoLio.Models.SyncModels;
using ZalvoLio.Service;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public class VersionRepository : IVersionRepository
    {
        private IDataService _dataService;

        public VersionRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<bool> PostItemAsync(Models.Version version)
        {
            VersionSync SyncVersion = new VersionSync();
            Login _login = new Login();
            var _versions = new List<Models.Version>();

            _versions.Add(version);

            SyncVersion.Login = _login;
            SyncVersion.Versions = _versions;

            // No local state is changed, so a false result leaves nothing to undo.
            return await _dataService.postDataToService(
                App.SyncUrl + "/hdapi/version/post",
                SyncVersion);
        }
    }
}
