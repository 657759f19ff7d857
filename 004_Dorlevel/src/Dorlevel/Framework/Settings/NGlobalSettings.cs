/*
 * Declares the shared connection and mail settings that derived settings classes inherit. Every
 * property is a plain get/set over a private field. The serializers reach them through reflection
 * on the property, so the NSetting attribute, not the field, sets each one's key, category and
 * setting type. The nine web-service addresses in the first region are all Connection settings in
 * the Genel category and are marked Readonly. The mail settings mix Connection, Default and
 * Password types across three E-Posta categories.
 */
using System.Runtime.InteropServices;
using Dorlevel.Framework.Mail.Clients;
using Dorlevel.Framework.Mail.Common;

namespace Dorlevel.Framework.Settings
{
    [ComVisible(false)]
    public abstract class NGlobalSettings : NSettingsBase
    {
        #region WebService

        private string _ssoServiceAddr;
        /// <summary>
        /// An unset address is null here. GetValues reports it as an empty string, so a saved
        /// app-config file holds an empty value rather than leaving the key out.
        /// </summary>
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "SSO Servis Adresi", SerializeName = "SsoServiceAddr", DisplayName = "SSO Servis Adresi", Readonly = true)]
        public string SsoServiceAddr
        {
            get { return _ssoServiceAddr; }
            set { _ssoServiceAddr = value; }
        }

        private string _ssoLoginAddress;
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "SSO Oturum Açma Adresi", SerializeName = "SsoLoginAddress", DisplayName = "SSO Oturum Açma Adresi", Readonly = true)]
        public string SsoLoginAddress
        {
            get { return _ssoLoginAddress; }
            set { _ssoLoginAddress = value; }
        }

        private string _ntfServiceAddr;
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "NTF Servis Adresi", SerializeName = "NtfServiceAddr", DisplayName = "NTF Servis Adresi", Readonly = true)]
        public string NtfServiceAddr
        {
            get { return _ntfServiceAddr; }
            set { _ntfServiceAddr = value; }
        }

        private string _ntfCometServiceAddr;
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "NTF Comet Servis Adresi", SerializeName = "NtfCometServiceAddr", DisplayName = "NTF Comet Servis Adresi", Readonly = true)]
        public string NtfCometServiceAddr
        {
            get { return _ntfCometServiceAddr; }
            set { _ntfCometServiceAddr = value; }
        }

        private string _ndfManagementServiceURL;
        /// <summary>
        /// GetValues writes this SerializeName as the app-config key. Keep it in step with any file
        /// that has already been saved.
        /// </summary>
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "NDF Management Servis Adresi", SerializeName = "NDFManagementServiceURL", DisplayName = "NDF Management Servis Adresi", Readonly = true)]
        public string NDFManagementServiceURL
        {
            get { return _ndfManagementServiceURL; }
            set { _ndfManagementServiceURL = value; }
        }

        private string _wfServiceAddr;
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "NetFlow Servis Adresi", SerializeName = "WFServiceAddr", DisplayName = "NetFlow Servis Adresi", Readonly = true)]
        public string WFServiceAddr
        {
            get { return _wfServiceAddr; }
            set { _wfServiceAddr = value; }
        }

        private string _hdLogServiceAddr;
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "Veri Loglama Servis Adresi", SerializeName = "HDLogServiceAddr", DisplayName = "Veri Loglama Servis Adresi", Readonly = true)]
        public string HDLogServiceAddr
        {
            get { return _hdLogServiceAddr; }
            set { _hdLogServiceAddr = value; }
        }

        private string _documentServiceAddr;
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "Döküman Servis Adresi", SerializeName = "DocumentServiceAddr", DisplayName = "Döküman Servis Adresi", Readonly = true)]
        public string DocumentServiceAddr
        {
            get { return _documentServiceAddr; }
            set { _documentServiceAddr = value; }
        }

        private string _reportServiceAddr;
        [NSetting(NSettingType.Connection, Category = "Genel", Description = "Rapor Servis Adresi", SerializeName = "ReportServiceAddr", DisplayName = "Rapor Servis Adresi", Readonly = true)]
        public string ReportServiceAddr
        {
            get { return _reportServiceAddr; }
            set { _reportServiceAddr = value; }
        }

        #endregion

        #region Mail Settings

        /// <summary>
        /// This is an enum setting. The app-config path saves it with ToString, which gives the
        /// member name, and SetValue reads it back with Enum.Parse. A new instance starts at the
        /// enum's zero value.
        /// </summary>
        private MailClientType _defaultMailClient;
        [NSetting(NSettingType.Default, Category = "E-Posta", Description = "Varsayılan E-Posta istemcisi", SerializeName = "DefaultMailClient", DisplayName = "Varsayılan E-Posta İstemcisi")]
        public MailClientType DefaultMailClient
        {
            get { return _defaultMailClient; }
            set { _defaultMailClient = value; }
        }

        private string _smtpAddress;
        /// <summary>
        /// The backing field name differs from the property name. The serializers read and write
        /// through PropertyInfo, so only the property name matters to them.
        /// </summary>
        [NSetting(NSettingType.Connection, Category = "E-Posta SMTP", Description = "SMTP Adresi", SerializeName = "MailSmtpAddr", DisplayName = "SMTP Adresi")]
        public string MailSmtpAddr
        {
            get { return _smtpAddress; }
            set { _smtpAddress = value; }
        }


        private string _exchAddress;
        /// <summary>
        /// The SMTP and Exchange addresses sit in separate categories. The port and SSL flag join
        /// the SMTP group; the version and save-copy flag join the Exchange group.
        /// </summary>
        [NSetting(NSettingType.Connection, Category = "E-Posta Exchange", Description = "Exchange Servis Adresi", SerializeName = "MailExchAddr", DisplayName = "Exchange Servis Adresi")]
        public string MailExchAddr
        {
            get { return _exchAddress; }
            set { _exchAddress = value; }
        }


        private ExchangeServerVersion _exchVersion;
        /// <summary>
        /// Another enum setting, stored and restored by member name in the same way as
        /// DefaultMailClient.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "E-Posta Exchange", Description = "Exchange Versiyonu", SerializeName = "MailExchVer", DisplayName = "Exchange Versiyonu")]
        public ExchangeServerVersion MailExchVer
        {
            get { return _exchVersion; }
            set { _exchVersion = value; }
        }


        private string _mailUserName;
        [NSetting(NSettingType.Default, Category = "E-Posta", Description = "Kullanıcı Adı", SerializeName = "MailUserName", DisplayName = "Kullanıcı Adı")]
        public string MailUserName
        {
            get { return _mailUserName; }
            set { _mailUserName = value; }
        }


        private string _mailUserPass;
        /// <summary>
        /// This setting uses the Password type instead of Default. The attribute that carries that
        /// type is what GetJsonMetadata passes on to the JSON converter.
        /// </summary>
        [NSetting(NSettingType.Password, Category = "E-Posta", Description = "Şifre", SerializeName = "MailUserPass", DisplayName = "Şifre")]
        public string MailUserPass
        {
            get { return _mailUserPass; }
            set { _mailUserPass = value; }
        }

        private int _mailServerPort;
        /// <summary>
        /// The app-config file stores this as text, so 25 becomes "25". Convert.ChangeType turns it
        /// back into an int. If the key is absent, the property stays at 0.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "E-Posta SMTP", Description = "Port Numarası", SerializeName = "MailServerPort", DisplayName = "Port Numarası")]
        public int MailServerPort
        {
            get { return _mailServerPort; }
            set { _mailServerPort = value; }
        }

        private bool _allowNoSubject;
        /// <summary>
        /// ToString writes the bool settings as True or False. Convert.ChangeType parses them back
        /// and accepts those words in any letter case.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "E-Posta", Description = "Konusuz Gönderime İzin Ver", SerializeName = "MailAllowNoSubject", DisplayName = "Konusuz Gönderime İzin Ver")]
        public bool MailAllowNoSubject
        {
            get { return _allowNoSubject; }
            set { _allowNoSubject = value; }
        }

        private bool _allowNoContent;
        [NSetting(NSettingType.Default, Category = "E-Posta", Description = "İçeriksiz Gönderime İzin Ver", SerializeName = "MailAllowNoContent", DisplayName = "İçeriksiz Gönderime İzin Ver")]
        public bool MailAllowNoContent
        {
            get { return _allowNoContent; }
            set { _allowNoContent = value; }
        }

        private bool _saveCopyForSent;
        /// <summary>
        /// Here the DisplayName is much shorter than the Description.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "E-Posta Exchange", Description = "Gönderilen mesajların kopyasını sakla", SerializeName = "MailExchSaveCopyForSent", DisplayName = "Mesaj Sakla")]
        public bool MailExchSaveCopyForSent
        {
            get { return _saveCopyForSent; }
            set { _saveCopyForSent = value; }
        }

        private bool _mailSsl;
        /// <summary>
        /// The serialized key UseSSL does not follow the property name MailSsl, so files refer to
        /// this setting as UseSSL.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "E-Posta SMTP", Description = "SSL kullanımı", SerializeName = "UseSSL", DisplayName = "SSL Kullanımı")]
        public bool MailSsl
        {
            get { return _mailSsl; }
            set { _mailSsl = value; }
        }


        private string _mailFrom;
        /// <summary>
        /// Unlike the other settings here, this attribute sets no SerializeName.
        /// </summary>
        [NSetting(NSettingType.Default, Category = "E-Posta", Description = "Kimden Bilgisi", DisplayName = "Kimden Bilgisi")]
        public string MailFrom
        {
            get { return _mailFrom; }
            set { _mailFrom = value; }
        }



        #endregion

    }
}
