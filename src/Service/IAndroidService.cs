/*
 * Declares paired synchronous StartService and StopService calls, with no arguments or results.
 */
namespace ZalvoLio.Service
{
    public interface IAndroidService
    {
        void StartService();

        void StopService();
    }
}
