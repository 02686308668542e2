/*
 * Credential holder whose getters read UserId and Password from stored preferences on every
 * access. The setters discard values, and id is always 0.
 */
using ZalvoLio.Helpers;

namespace ZalvoLio.Models
{
    public class Login
    {
        public string UserId { get { return Settings.GetPreference("UserId"); } set { } }
        public string Password { get { return Settings.GetPreference("Password"); } set { } }
        public int id { get { return 0; } set { } }
    }
}
