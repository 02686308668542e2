/*
 * Declares one asynchronous post of a Models.Version that returns a bool.
 */
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface IVersionRepository
    {
        Task<bool> PostItemAsync(Models.Version version);
    }
}
