/*
 * Exposes one parameterless asynchronous read whose result is a string.
 */
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface ISyncTimeRepository
    {
        Task<string> GetAsync();
    }
}
