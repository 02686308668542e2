/*
 * Declares a single asynchronous read of device configurations, and unlike the sibling
 * repositories it takes no all flag.
 */
using ZalvoLio.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZalvoLio.Repository
{
    public interface IDeviceConfigurationRepository
    {
        Task<IEnumerable<DeviceConfiguration>> GetItemsAsync();
    }
}
