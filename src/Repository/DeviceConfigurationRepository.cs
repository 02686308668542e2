/*
 * Fetches device configurations from the sync server and parses them as a JSON list. It then saves
 * each one to the local database and returns the list. A null or unparsable response yields an
 * empty list.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using ZalvoLio.Models;
using ZalvoLio.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
  public class DeviceConfigurationRepository : IDeviceConfigurationRepository
  {
    IDataService _dataService;
    public DeviceConfigurationRepository(IDataService dataService)
    {
      _dataService = dataService;
    }

    public async Task<IEnumerable<DeviceConfiguration>> GetItemsAsync()
    {
      List<DeviceConfiguration> myLocations = new List<DeviceConfiguration>();
      var strResult = await _dataService.getDataFromService($@"{App.SyncUrl}/hdapi/location/get/FB05/all/true/YOUR_DEVICE_TOKEN");
      if (strResult != null)
      {
        // Drops the first and last character, turns escaped quotes into plain quotes and removes
        // every slash, so a response of "[{\"Id\":1}]" in outer quotes becomes [{"Id":1}].
        strResult = strResult.Remove(strResult.Length - 1).Remove(0, 1).Replace("\\\"", "\"").Replace("/", "");
        try
        {
          myLocations = JsonConvert.DeserializeObject<List<DeviceConfiguration>>(strResult);
        }
        catch (Exception e)
        {
          // On a parse error the error is reported and the empty list is kept, so nothing is
          // saved.
          Crashes.TrackError(e);
        }
      }
      foreach (var myLocation in myLocations)
      {
        await App.Database.SaveDeviceConfigurationAsync(myLocation);
      }
      return myLocations;
    }
  }
}
