namespace ZalvoLio.Interfaces
{
    /// <summary>
    /// Ends the app; the platform registers it with the DependencyService.
    /// </summary>
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
