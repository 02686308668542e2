/*
 * Loads editions for the app's company and route from the sync server. It unwraps the quoted JSON
 * text and stores each edition in the local database before returning them. PostItemsAsync sends
 * nothing and completes with false.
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
  public class EditionRepository : IEditionRepository
  {
    IDataService _dataService;
    public EditionRepository(IDataService dataService)
    {
      _dataService = dataService;
    }

    public async Task<IEnumerable<Edition>> GetItemsAsync(bool all)
    {
      List<Edition> Editions = new List<Edition>();
      var strResult = await _dataService.getDataFromService($@"{App.SyncUrl}/hdapi/edition/get/{App.CompanyId}/{App.RouteNumber}");
      if (strResult != null)
      {
        // The same cleanup as the device configuration call: the outer characters go, escaped
        // quotes become plain quotes and every slash is removed.
        strResult = strResult.Remove(strResult.Length - 1).Remove(0, 1).Replace("\\\"", "\"").Replace("/", "");
        try
        {
          Editions = JsonConvert.DeserializeObject<List<Edition>>(strResult);
        }
        catch (Exception e)
        {
          Crashes.TrackError(e);
        }
      }
      // When the response is null or fails to parse, the list stays empty and the loop saves
      // nothing.
      foreach (var myEdition in Editions)
      {
        await App.Database.SaveEditionAsync(myEdition);
      }
      return Editions;
    }

    public Task<bool> PostItemsAsync()
    {
      return Task.FromResult(false);
    }
  }
}
