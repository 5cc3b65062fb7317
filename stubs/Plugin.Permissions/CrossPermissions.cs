// Stand-in for the Plugin.Permissions package (not served by a registry here): the device's
// permission dialog. A request grants the permission, unless a test has told it to deny.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static DevicePermissions Current { get; } = new DevicePermissions();
    }

    public class DevicePermissions
    {
        readonly Dictionary<Permission, PermissionStatus> _granted = new Dictionary<Permission, PermissionStatus>();

        /// <summary>
        /// The user's answer to the next requests; set by tests.
        /// </summary>
        public bool DenyRequests { get; set; }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            => Task.FromResult(_granted.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);

        /// <summary>
        /// The platform asks for a rationale once the user has denied the permission.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
            => Task.FromResult(_granted.TryGetValue(permission, out var status) && status == PermissionStatus.Denied);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                results[permission] = _granted[permission] = DenyRequests ? PermissionStatus.Denied : PermissionStatus.Granted;
            }
            return Task.FromResult(results);
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Camera
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}
