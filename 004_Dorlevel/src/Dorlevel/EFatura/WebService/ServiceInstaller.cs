/*
 * Installer step that writes the database connection string into the target IIS application's
 * web.config. Install reads the Server, DBName, User, Password, TargetSite and TargetVDir
 * parameters from the installer context and passes them to ConfigureDatabase. That method builds a
 * SQL Server connection string and saves it under the name the web service reads at startup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Data.SqlClient;
using System.DirectoryServices;
using System.Web.Configuration;
using ConnectionStringSettings = System.Configuration.ConnectionStringSettings;

namespace Dorlevel.EFatura.WebService
{
    /// <summary>
    /// Defines a custom component installer that writes the database connection string
    /// into the configuration of the target web application.
    /// </summary>
    [RunInstaller(true)]
    public class ServiceInstaller : Installer
    {
        /// <summary>
        /// Must match the connection string name that EnvelopeManager and InternalService read.
        /// </summary>
        private const string DATABASE_CONNECTION_KEY = "DBConnectionString";

        private IContainer components;

        public ServiceInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Performs the installation of the custom component when its <see cref="System.Configuration.Install.Installer.Install"/>
        /// method is called.
        /// </summary>
        /// <param name="stateSaver">An <see cref="System.Collections.IDictionary"/> used to save information needed
        /// to perform a commit, rollback, or uninstall operation.</param>
        public override void Install(System.Collections.IDictionary stateSaver)
        {
            // The base install runs first, so if it throws, no configuration is changed.
            base.Install(stateSaver);
            string server = Context.Parameters["Server"];
            string dbName = Context.Parameters["DBName"];
            string user = Context.Parameters["User"];
            string password = Context.Parameters["Password"];
            string targetSite = Context.Parameters["TargetSite"];
            string targetVDir = Context.Parameters["TargetVDir"];

            ConfigureDatabase(targetSite, targetVDir, server, dbName, user, password);
        }

        private void ConfigureDatabase(string targetSite, string targetVDir, string server, string dbName, string user,
           string password)
        {
            var siteToModify = new DirectoryEntry("IIS://LocalHost/" + targetSite);
            // Opens the web.config of the virtual directory "/TargetVDir" on the named site.
            var config =
                WebConfigurationManager.OpenWebConfiguration("/" + targetVDir, targetSite);
            var connectionString = new ConnectionStringSettings();
            connectionString.Name = DATABASE_CONNECTION_KEY;
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = server;
            builder.InitialCatalog = dbName;
            builder.UserID = user;
            // The password is stored as given; the service later tries to decrypt it and falls
            // back to this value.
            builder.Password = password;
            connectionString.ConnectionString = builder.ConnectionString;
            // When DBName is given, the connection string has an initial catalog entry, which also
            // makes the service choose the SqlClient provider.
            connectionString.ProviderName = "System.Data.SqlClient";
            // Every existing connection string in that file is removed, not only
            // DBConnectionString.
            config.ConnectionStrings.ConnectionStrings.Clear();
            config.ConnectionStrings.ConnectionStrings.Add(connectionString);
            // Full mode writes all properties to the file, inherited ones included.
            config.Save(ConfigurationSaveMode.Full);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
