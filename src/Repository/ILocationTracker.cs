using ZalvoLio.Models;
using System;

namespace ZalvoLio.Repository
{
    /// <summary>
    /// Source of device positions. Pausing keeps the tracker resumable, unlike stopping it.
    /// </summary>
    public interface ILocationTracker
    {
        /// <summary>
        /// Occurs every time there is a new location to process
        /// </summary>
        event EventHandler<GeographicLocation> LocationChanged;

        /// <summary>
        /// Kicks off tracking
        /// </summary>
        void StartTracking();

        /// <summary>
        /// Pauses tracking, but does not kill it completely
        /// </summary>
        void PauseTracking();
    }
}
