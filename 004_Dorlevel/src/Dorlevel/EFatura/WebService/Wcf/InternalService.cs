/*
 * Runs a background job that polls envelope statuses and sends missing system responses, and
 * exposes a Ping operation over WCF. Configure, guarded by a lock, reads the same connection
 * settings as EnvelopeManager, configures ServiceRepository and starts a one-shot timer; later
 * calls return immediately. The first run fires after five seconds. Each run calls DoWork and then
 * SendSystemResponseForNotSendEnvelopes, and afterwards re-arms the timer for the configured
 * number of minutes, so runs do not overlap. All state is static, so the web service and the WCF
 * instance share one timer per application domain.
 */
using Dorlevel.EFatura.DataObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlevel.EFatura.DataObjects.Repository;
using System.ServiceModel;
using System.Data.Common;
using System.Configuration;
using System.Timers;
using System.Threading;
using EFaturaContracts.Interface;
using EFaturaContracts;
using System.Security.Cryptography;

namespace Dorlevel.EFatura.WebService.Wcf
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class InternalService : IInternalService
    {
        private static string _connectionString;
        private static string _schema;
        private static ProviderType _providerType;
        private static bool _test;
        private static System.Timers.Timer _timer;
        private static bool _isConfigured;
        /// <summary>
        /// Minutes between runs; this stays 60 unless QueryServiceInterval parses to a non-zero
        /// number.
        /// </summary>
        private static int _interval = 60;
        /// <summary>
        /// Read after each run; while it is false, the timer is re-armed.
        /// </summary>
        private static volatile bool _requestStop = false;
        private static readonly object Locker = new object();

        public static void Configure()
        {
            lock (Locker)
            {
                try
                {
                    // Only a call that reaches the flag below marks the class configured; an
                    // earlier exception is traced and the next call tries again.
                    if (_isConfigured)
                        return;

                    //Bağlantı adresi
                    _connectionString = ConfigurationManager.ConnectionStrings["DBConnectionString"].ConnectionString;
                    _schema = ConfigurationManager.AppSettings.Get("Schema");

                    _test = ConfigurationManager.AppSettings["Test"].Equals("1");
                    var csb = new DbConnectionStringBuilder { ConnectionString = _connectionString };
                    if (csb.ContainsKey("password"))
                        csb["password"] = TryDecryptPassword(csb["password"].ToString());
                    _connectionString = csb.ConnectionString;

                    _providerType = csb.ContainsKey("initial catalog") ? ProviderType.SystemDataSqlClient : ProviderType.OracleDataAccessClient;
                    ServiceRepository.Configure(_connectionString, _schema,
                         _providerType);

                    if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["QueryServiceInterval"]))
                    {
                        var result = 0;
                        int.TryParse(ConfigurationManager.AppSettings["QueryServiceInterval"], out result);
                        // For example, "15" gives 15 minutes, while "abc" or "0" keeps the
                        // previous value.
                        if (result != 0)
                        {
                            _interval = result;
                        }
                    }

                    // Set before StartTimer, so an exception from StartTimer or the log call still
                    // leaves the class marked configured, and no later call starts another timer.
                    _isConfigured = true;
                    StartTimer();
                    ServiceRepository.InsertLog("Sorgulama servisi ayarlari yapildi");
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("Sorgulama servisi ayarlari yapilamadi: {0}", ex);
                }
            }
        }

        public string Ping()
        {
            return "Pong";
        }

        private static void StartTimer()
        {
            // AutoReset is off so the timer fires once; TimerElapsed restarts it after the work
            // has finished.
            _timer = new System.Timers.Timer { AutoReset = false, Interval = 5000 };
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(TimerElapsed);
            _requestStop = false;
            Volatile.Read(ref _timer).Start();
        }

        private static void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                DoWork();
                SendSystemResponseForNotSendEnvelopes();
            }
            finally
            {
                // The finally block re-arms the timer even when a run throws.
                if (!_requestStop)
                {
                    //interval for minutes
                    _timer.Interval = 1000 * 60 * _interval;
                    _timer.Start();
                }
            }
        }

        private static void DoWork()
        {
            ServiceRepository.InsertLog("Sorgulama servisi başladi");

            IEnumerable<TBLEFATZARF> envelopes = ServiceRepository.GetToBeQueriedEnvelopes();
            foreach (var envelope in envelopes)
            {
                try
                {
                    // A new facade is created for each envelope.
                    EFaturaFacade fFacade = new EFaturaFacade(_test);

                    var status = string.Empty;
                    var statusCode = string.Empty;
                    fFacade.GetApplicationResponseEnvelope(envelope.ZARFID,
                        envelope.INCKEYNO, false, ref status, ref statusCode);

                    // An empty, non-numeric or zero status leaves the envelope untouched.
                    if (string.IsNullOrEmpty(status))
                        continue;

                    var statusValue = 0;
                    int.TryParse(status, out statusValue);
                    if (statusValue == 0)
                        continue;

                    // Status 1300 or 1220 records the current time; any other status passes
                    // DateTime.MinValue.
                    ServiceRepository.UpdateZarfDurum(envelope.INCKEYNO,
                        statusValue, statusCode, statusValue == 1300 || statusValue == 1220 ? DateTime.Now : DateTime.MinValue);
                }
                catch (Exception e)
                {
                    // Failures are logged per envelope, so one failing envelope does not stop the
                    // loop.
                    ServiceRepository.InsertLog(string.Format("Sorgulama servisi hata aldi (GetToBeQueriedEnvelopes): {1}:{0}", e, envelope.ZARFID));
                }
            }
        }

        private static void SendSystemResponseForNotSendEnvelopes()
        {
            var envelopes = ServiceRepository.GetEnvelopesNotHaveSystemResponse();
  
            foreach (var envelope in envelopes)
            {
                try
                {
                    EFaturaFacade fFacade = new EFaturaFacade(_test);
                    // Errors are caught per envelope here as well, so the remaining envelopes are
                    // still sent.
                    fFacade.SendApplicationResponse(envelope);
                }
                catch (Exception e)
                {
                    ServiceRepository.InsertLog(string.Format("Sorgulama servisi hata aldi (SendSystemResponseForNotSendEnvelopes): {1}:{0}", envelope, e));
                }
            }
        }

        /// <summary>
        /// Same fallback as in EnvelopeManager: the original value is returned when decryption
        /// throws or yields an empty string.
        /// </summary>
        private static string TryDecryptPassword(string password)
        {
            try
            {
                string decryptPassword = NCipherUtility.Decrypt<AesManaged>(password);
                return string.IsNullOrEmpty(decryptPassword) ? password : decryptPassword;
            }
            catch
            {
                return password;
            }
        }
    }
}
