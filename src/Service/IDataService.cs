/*
 * Declares string-addressed data calls: two gets that take a query string and return a string or
 * an object, and a post and a put that take a URL and an object and return a bool, plus a second
 * post that returns a string.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace ZalvoLio.Service
{
    public interface IDataService
    {
        Task<string> getDataFromService(string queryString);

        Task<bool> postDataToService(string URL, object PostData);

        Task<string> postDataToServiceReturnJson(string URL, object PostData);

        Task<bool> putDataToService(string URL, object PostData);

        Task<object> getOdataDataFromService(string queryString);
    }
}
