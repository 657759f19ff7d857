/*
 * Holds the SQL connection string passed from the host to the plugin, both readable and writable.
 */
namespace AlvoDex.Model
{
    public interface IHostToPluginConnectionConfig
    {
        string SqlConnectionString { get; set; }

    }
}
