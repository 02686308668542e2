using Xamarin.Forms;

namespace ZalvoLio.Controls
{
    /// <summary>
    /// The map's button that recentres it on the carrier's position.
    /// </summary>
    public class MyLocationButton : Button
    {
        public MyLocationButton()
        {
            Text = "My Location";
        }
    }
}
