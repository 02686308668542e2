/*
 * Asynchronously looks up one SyncEndPoint by the Url string passed in.
 */
using ZalvoLio.Models.SyncModels;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface ISyncEndPointRepository
    {
        Task<SyncEndPoint> GetItemAsync(string Url);
    }
}
