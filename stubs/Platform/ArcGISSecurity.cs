// Stand-in for Esri.ArcGISRuntime.Security: the credential store the app clears before a map download.
using System.Collections.Generic;
using System.Linq;

namespace Esri.ArcGISRuntime.Security
{
    public class Credential
    {
        public string ServiceUri { get; set; }
    }

    public class AuthenticationManager
    {
        readonly List<Credential> credentials = new List<Credential>();

        public static AuthenticationManager Current { get; } = new AuthenticationManager();

        /// <summary>A copy, so that callers may remove while they walk it.</summary>
        public IEnumerable<Credential> Credentials => credentials.ToList();

        public void RemoveCredential(Credential credential) => credentials.Remove(credential);
    }
}
