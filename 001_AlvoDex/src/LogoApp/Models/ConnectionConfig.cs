/*
 * Connection details that AppHelper.GetConnectionConfig reads from the host. User name, password,
 * database type, server name and database name each appear under two spellings. The database type
 * is a long in one spelling and an int in the other.
 */
using AlvoDex.LogoApp.Common;
using System.Runtime.InteropServices;

namespace AlvoDex.LogoApp.Models
{
    [ClassInterface(ClassInterfaceType.None)]
    public class ConnectionConfig : BaseSerializer<ConnectionConfig>
    {
        public string username { get; set; }
        public string password { get; set; } 
        public long dbtype { get; set; } 
        public string servername { get; set; }
        public string dbname { get; set; }
        public string userName { get; set; }
        public string passWord { get; set; }
        public int DBType { get; set; }
        public string serverName { get; set; }
        public string DBName { get; set; }
        public string AccessToken { get; set; }
    }
}
