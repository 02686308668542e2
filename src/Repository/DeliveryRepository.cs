/*
 * Pulls deliveries for the current company and route from the sync service into the local
 * database, and pushes locally changed deliveries back. Both directions go through IDataService.
 * The route, company, device and base URL come from static App state, and saves go through
 * App.Database.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalvoLio.Interfaces;
using ZalvoLio.Models;
using ZalvoLio.Models.SyncModels;
using ZalvoLio.Service;
using Microsoft.AppCenter.Crashes;

namespace ZalvoLio.Repository
{
    public class DeliveryRepository : IDeliveryRepository
    {
        private IDataService _dataService;

        public DeliveryRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<IEnumerable<Delivery>> GetItemsAsync(bool all)
        {
            var Deliveries = new List<Delivery>();
            // The flag becomes a path segment. With all true, company 5 and route 12, the URL ends
            // in /5/12/all/ followed by the carrier-route flag and the device id; otherwise
            // "syncDate" is sent in that position.
            string search = (all) ? "all" : "syncDate";
            bool initialLoad = (search == "all");
            string dataResult = await _dataService.getDataFromService(App.SyncUrl + "/hdapi/delivery/get/" + App.CompanyId + "/"  + App.RouteNumber + "/" + search + "/" + App.IsCarrierRoute + "/" + App.DeviceId);
            if (dataResult != null)
            {
                // Same unwrapping as the account fetch: the outer characters are dropped, \" is
                // unescaped and every slash is removed.
                dataResult = dataResult.Remove(dataResult.Length - 1).Remove(0, 1).Replace("\\\"", "\"").Replace("/", "");
                try
                {
                    Deliveries = JsonConvert.DeserializeObject<List<Delivery>>(dataResult);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
           

            // A full load saves every delivery inside one database transaction, using the
            // synchronous SaveDelivery overload. Incremental loads save each delivery with its own
            // async call.
            if (initialLoad == true)
            {
                await App.Database.database.RunInTransactionAsync((tran) =>
                {
                    foreach (var delivery in Deliveries)
                    {
                        App.Database.SaveDelivery(tran, delivery, initialLoad);
                    }
                });
                 
            }
            else
            {
                foreach (var delivery in Deliveries)
                {
                    await App.Database.SaveDeliveryAsync(delivery, initialLoad);
                }
            }

            return Deliveries;
        }

        public async Task<bool> PostItemsAsync()
        {
           
            DeliverySync SyncData = new DeliverySync();
            Login _login = new Login();
            var myDeliveries = new List<Delivery>();
            bool output = false;
            // Only deliveries returned by GetDeliveryForPush are sent; an empty result skips the
            // post and returns false.
            myDeliveries = await App.Database.GetDeliveryForPush();
            if (myDeliveries.Count > 0)
            {
                SyncData.Login = _login;
                SyncData.Deliveries = myDeliveries;


                output = await _dataService.postDataToService(App.SyncUrl + "/hdapi/delivery/post", SyncData);
                // SyncFlag is reset to "0" and each delivery saved again only after the service
                // reports success, so a failed post leaves their flags unchanged.
                if (output == true)
                {
                    foreach (var delivery in myDeliveries)
                    {
                        delivery.SyncFlag = "0";
                        await App.Database.SaveDeliveryAsync(delivery, false);
                    }
                }
            }

           


            return output;
        }
    }
}
