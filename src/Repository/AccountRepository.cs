/*
 * Fetches account JSON from the data service at the given URL, strips its outer wrapping and
 * escapes, deserializes a list and returns the first entry. Parse failures are reported to App
 * Center and leave the list empty, so callers then get a new blank Account rather than null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

using ZalvoLio.Interfaces;
using ZalvoLio.Models;
using ZalvoLio.Service;
using Microsoft.AppCenter.Crashes;

namespace ZalvoLio.Repository
{
    public class AccountRepository : IAccountRepository
    {
        private IDataService _dataService;

        public AccountRepository(IDataService dataService)
        {
            _dataService = dataService;
        }

        public async Task<Account> GetItemAsync(string Url)
        {
            List<Account> Accounts = new List<Account>();
            Account _account = new Account();
            string dataResult = await _dataService.getDataFromService(Url);
            if (dataResult != null)
            {
                // Drops the first and last characters and turns \" into ", so "[{\"Id\":1}]" with
                // its surrounding quotes becomes [{"Id":1}]. Every forward slash is also removed,
                // including any inside values. Input shorter than two characters throws here,
                // before the try block.
                dataResult = dataResult.Remove(dataResult.Length - 1).Remove(0, 1).Replace("\\\"", "\"").Replace("/", "");
                try
                {
                    Accounts = JsonConvert.DeserializeObject<List<Account>>(dataResult);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            if (Accounts.Count > 0)
            {
                _account = Accounts[0];
            }
            return _account;
        }
    }
}
