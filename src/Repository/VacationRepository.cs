/*
 * Fetches vacation records for the current company, route, carrier flag and device from the sync
 * service and stores them locally. all=true requests everything and saves it in a single
 * transaction; otherwise a "syncDate" fetch is saved row by row.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZalvoLio.Models;
using ZalvoLio.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public class VacationRepository : IVacationRepository
    {
        private IDataService _dataService;

        public VacationRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<IEnumerable<Vacation>> GetItemsAsync(bool all)
        {
            List<Vacation> Vacations = new List<Vacation>();

            string SyncType = (all) ? "all" : "syncDate";
            bool initialLoad = (SyncType == "all");

            var responseData = await _dataService.getDataFromService(
                App.SyncUrl + "/hdapi/vacation/get/" +
                App.CompanyId + "/" +
                App.RouteNumber + "/" +
                SyncType + "/" +
                App.IsCarrierRoute + "/" +
                App.DeviceId);

            if (responseData != null)
            {
                // Strips the outer wrapping characters, unescapes the quotes and removes the
                // slashes before parsing. If parsing throws, the error is logged to App Center and
                // the empty list is saved and returned.
                responseData = responseData.Remove(responseData.Length - 1);
                responseData = responseData.Remove(0, 1);
                responseData = responseData.Replace("\\\"", "\"");
                responseData = responseData.Replace("/", "");

                try { Vacations = JsonConvert.DeserializeObject<List<Vacation>>(responseData); }
                catch (Exception ex) { Crashes.TrackError(ex); }
            }

            if (initialLoad)
            {
                // Each synchronous save runs on the transaction's connection, so one failure rolls
                // back the entire full load.
                await App.Database.database.RunInTransactionAsync(tran =>
                {
                    foreach (Vacation vacation in Vacations)
                        App.Database.SaveVacation(tran, vacation, initialLoad);
                });
            }
            else
            {
                foreach (Vacation vacation in Vacations)
                    await App.Database.SaveVacationAsync(vacation, initialLoad);
            }

            return Vacations;
        }
    }
}
