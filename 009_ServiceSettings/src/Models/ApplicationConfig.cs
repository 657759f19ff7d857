namespace Service_Settings.Models
{
    /// <summary>
    /// The parts of TalroVia's appsettings.json that the form edits. Property names are the JSON
    /// keys, since the controller reads and writes them by name.
    /// </summary>
    public class ApplicationConfig
    {
        public AppSettings AppSettings { get; set; }
        public Kestrel Kestrel { get; set; }
    }

    public class AppSettings
    {
        public int AccessTokenTimeOutAsMinutes { get; set; }
        public int RefreshTokenTimeOutAsMinutes { get; set; }
        public bool LogErrors { get; set; }
        public bool LogInfo { get; set; }
        public bool LogTrace { get; set; }
    }

    public class Kestrel
    {
        public EndPoints EndPoints { get; set; }
    }

    public class EndPoints
    {
        public Https Https { get; set; }
    }

    public class Https
    {
        public string Url { get; set; }
    }
}
