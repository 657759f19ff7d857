using Microsoft.Win32;

namespace TalroVia.Helpers
{
    /// <summary>
    /// Reads keys under HKEY_LOCAL_MACHINE. Windows reads the registry; other systems, which have
    /// none, read the same key and value from the "Registry" section of appsettings.json, e.g.
    /// "Registry": { "Software\\WOW6432Node\\Dorlevel\\9.0": { "Sso": "127.0.0.1:8733/SsoService" } }.
    /// </summary>
    public static class RegistryHelper
    {
        public static IConfiguration Configuration { get; set; }

        /// <summary>The key, or null when it does not exist.</summary>
        public static RegistryValues OpenSubKey(string path)
        {
            if (OperatingSystem.IsWindows())
            {
                var key = Registry.LocalMachine.OpenSubKey(path);
                return key == null ? null : new RegistryValues(name => key.GetValue(name), key);
            }
            var section = Configuration?.GetSection("Registry").GetChildren()
                .FirstOrDefault(s => s.Key.Equals(path, StringComparison.OrdinalIgnoreCase));
            return section == null ? null : new RegistryValues(name => section[name], null);
        }
    }

    public class RegistryValues : IDisposable
    {
        private readonly Func<string, object> _read;
        private readonly IDisposable _key;

        public RegistryValues(Func<string, object> read, IDisposable key) => (_read, _key) = (read, key);

        public object GetValue(string name, object defaultValue = null) => _read(name) ?? defaultValue;

        public void Dispose() => _key?.Dispose();
    }
}
