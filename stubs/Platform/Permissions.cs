// Stand-in for Plugin.Permissions: the phone's answers to permission checks and requests, which the
// stand-in phone sets.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Location, LocationAlways, LocationWhenInUse }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public class DevicePermissions
    {
        readonly Dictionary<Permission, PermissionStatus> statuses = new Dictionary<Permission, PermissionStatus>();

        /// <summary>What the user answers when asked; the stand-in phone sets it.</summary>
        public PermissionStatus Answer { get; set; } = PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (statuses)
                return Task.FromResult(statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            lock (statuses)
            {
                foreach (var permission in permissions)
                {
                    statuses[permission] = Answer;
                    result[permission] = Answer;
                    // Granting "always" grants "when in use" too, as on the phone.
                    if (permission == Permission.LocationAlways && Answer == PermissionStatus.Granted)
                        statuses[Permission.LocationWhenInUse] = Answer;
                }
            }
            return Task.FromResult(result);
        }
    }

    public static class CrossPermissions
    {
        public static DevicePermissions Current { get; set; } = new DevicePermissions();
    }
}
