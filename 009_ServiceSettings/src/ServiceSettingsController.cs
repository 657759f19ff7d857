/*
 * Manages one Windows service and its JSON configuration file for the settings form. It finds the
 * config next to the service executable, loads the "AppSettings" and "Kestrel" sections into an
 * ApplicationConfig, and writes edits back into the same file. Start and stop requests go through
 * a short-lived ServiceController, and the view's status box is then refreshed from a controller
 * bound to a fixed service name. InitializeConfigFilePath must run first, because loading and
 * saving both depend on the static file path it sets.
 */
using System.ServiceProcess;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Reflection;
using Service_Settings.Models; // Gerekli namespace
namespace Service_Settings
{
    public class ServiceSettingsController
    {
        /// <summary>
        /// Always bound to the "TalroVia" service, so the status shown in the view comes from it
        /// whatever name is passed to StartService or StopService.
        /// </summary>
        private ServiceController _serviceController;
        private ServiceSettingsForm _view;
        private ApplicationConfig _currentAppSettings;
        /// <summary>
        /// This is static, so it is shared by every controller instance; it stays null until
        /// InitializeConfigFilePath assigns it.
        /// </summary>
        private static string _currentConfigFilePath;
        public ServiceSettingsController(ServiceSettingsForm view)
        {
            _serviceController = new ServiceController("TalroVia");
            _currentAppSettings = new ApplicationConfig();
            _view = view;
        }
        public ApplicationConfig GetAppSettings
        {
            get { return _currentAppSettings; }
        }
        public void StartService(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                try
                {
                    _serviceController.Refresh();
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        // WaitForStatus throws a timeout exception if the service is not running
                        // within 10 seconds; the catch below logs it like any other failure.
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                        Console.WriteLine($"Servis '{serviceName}' çalıştırıldı.");
                    }
                    else
                    {
                        Console.WriteLine($"Servis '{serviceName}' zaten çalışıyor.");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Servis başlatılamadı '{serviceName}'. Hata: {ex.Message}");
                }
                // The view's status is refreshed whether the start succeeded, was skipped or
                // failed.
                CheckServiceStatus();
            }
        }
        public void StopService(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                try
                {
                    _serviceController.Refresh();
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                        Console.WriteLine($"Servis '{serviceName}' durduruldu.");
                    }
                    else
                    {
                        Console.WriteLine($"Servis '{serviceName}' zaten durmuş durumda.");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Servis durdurulamadı '{serviceName}'. Hata: {ex.Message}");
                }
                CheckServiceStatus();
            }
        }
        public void ChangeAppSettings(ApplicationConfig settings, bool warn = true)
        {
            // The save is silently skipped when no path has been set or the file is missing, and
            // no message is shown.
            if (string.IsNullOrEmpty(_currentConfigFilePath) || !File.Exists(_currentConfigFilePath))
            {
                return;
            }
            var jsonString = File.ReadAllText(_currentConfigFilePath).Trim();
            var root = JsonNode.Parse(jsonString);
            if (root == null)
            {
                return;
            }
            // AppSettings bölümü
            var appSettingsNode = root["AppSettings"] ?? new JsonObject();
            var propertiesInfo = typeof(AppSettings).GetProperties();
            foreach (var property in propertiesInfo)
            {
                var value = property.GetValue(settings.AppSettings);
                // Null properties are skipped, which leaves the value already in the file
                // unchanged.
                if (value != null)
                {
                    // Numbers and booleans are written as JSON values, not strings; for example,
                    // an int of 5000 becomes 5000 rather than "5000".
                    if (property.PropertyType == typeof(int))
                    {
                        appSettingsNode[property.Name] = int.Parse(value.ToString());
                    }
                    else if (property.PropertyType == typeof(double))
                    {
                        appSettingsNode[property.Name] = double.Parse(value.ToString());
                    }
                    else if (property.PropertyType == typeof(bool))
                    {
                        appSettingsNode[property.Name] = bool.Parse(value.ToString());
                    }
                    else
                    {
                        appSettingsNode[property.Name] = value.ToString();
                    }
                }
            }
            root["AppSettings"] = appSettingsNode;
            // Kestrel bölümü
            var kestrelNode = JsonSerializer.SerializeToNode(settings.Kestrel);
            root["Kestrel"] = kestrelNode;
            var options = new JsonSerializerOptions { WriteIndented = true };
            string formattedJson = root.ToJsonString(options);
            File.WriteAllText(_currentConfigFilePath, formattedJson);
            // Pass warn as false to save without showing a confirmation box.
            if (warn)
                MessageBox.Show("Ayarlar kaydedildi.");
        }
        public void CheckServiceStatus()
        {
            try
            {
                _serviceController.Refresh();
                // Shows the enum name of the status, such as "Running" or "Stopped".
                _view.SetServiceStatusTextBox(_serviceController.Status.ToString());
            }
            catch (Exception)
            {
                MessageBox.Show("NetOpenX Rest Servisine ulaşılamadı.");
            }
        }
        /// <summary>
        /// Each section is replaced only if it exists in the file, so a missing section keeps the
        /// object that was already in _currentAppSettings.
        /// </summary>
        private void LoadCurrentAppSettings()
        {
            if (File.Exists(_currentConfigFilePath))
            {
                var jsonString = File.ReadAllText(_currentConfigFilePath).Trim();
                var root = JsonNode.Parse(jsonString);
                if (root != null)
                {
                    // AppSettings bölümü
                    var appSettingsNode = root["AppSettings"];
                    if (appSettingsNode != null)
                    {
                        _currentAppSettings.AppSettings = appSettingsNode.Deserialize<AppSettings>();
                    }
                    // Kestrel bölümü
                    var kestrelNode = root["Kestrel"];
                    if (kestrelNode != null)
                    {
                        _currentAppSettings.Kestrel = kestrelNode.Deserialize<Kestrel>();
                    }
                }
            }
        }
        public static string NetMobileRestServiceFolder()
        {
            // BaseDirectory ends with a separator, so FileInfo's Directory is the app folder
            // itself; for "C:\Tools\Settings\" the parent is "C:\Tools", and the result is
            // "C:\Tools\TalroVia".
            var currentFolder = new FileInfo(AppDomain.CurrentDomain.BaseDirectory).Directory.Parent.FullName;
            return Path.Combine(currentFolder, "TalroVia");
        }
        public void InitializeConfigFilePath()
        {
            var configFileName = "appsettings.json";
            var configPath = Path.Combine(NetMobileRestServiceFolder(), configFileName);
            var restServiceExeName = "TalroVia.exe";
            var restServiceEXEPath = Path.GetFullPath(Path.Combine(NetMobileRestServiceFolder(), restServiceExeName));
            // The path must be set before LoadCurrentAppSettings runs, and the view reads the
            // loaded values only after that.
            _currentConfigFilePath = configPath;


            _view.SetServicePathTextBox(restServiceEXEPath);
            LoadCurrentAppSettings();
            _view.LoadAppSettingsToUI();
        }
        public void OpenLogFolder()
        {
            var path = Path.Combine(NetMobileRestServiceFolder(), "Logs");
            openFolder(path);
        }
        /// <summary>
        /// Opens the folder through the shell so it appears in the file explorer; any launch error
        /// is ignored, and only a missing folder produces a message.
        /// </summary>
        private void openFolder(string directoryPath, string? arguments = null)
        {
            if (Directory.Exists(directoryPath))
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = directoryPath,
                        WorkingDirectory = Path.GetDirectoryName(directoryPath),
                        Arguments = arguments ?? "",
                        UseShellExecute = true,
                        Verb = "open"
                    });
                }
                catch
                {
                }
            }
            else
                MessageBox.Show($"{directoryPath} klasörü bulunamadı, geçerli bir dosya yolu seçildiğinden emin olun.");
        }
    }
}
