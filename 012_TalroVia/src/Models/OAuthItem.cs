/*
 * Holds one user's session: credentials from AuthInfo, the login result, and three lazily built
 * objects, the service helper, the net context and a repository made from both. Reading
 * BaseRepository reads NetContextInfo, which reads RestServiceManager, so one read can start the
 * service and fetch the context; the three static locks nest in that order and are shared by every
 * instance. LogIn checks user and company, then builds the objects in the background, and Dispose
 * stops the service and deletes the net session.
 */
using NetOpenX.Rest.Core.Helper;
using TalroVia.Helpers;
using TalroVia.Repositories;

namespace TalroVia.Models
{
    public class OAuthItem : AuthInfo, IDisposable
    {
        private static object lockMeDorlevel64BitService = new object();
        private static object lockMeBaseRepo = new object();
        private static object lockMeNetContext = new object();

        private Dorlevel64BitServiceHelper? _RestServiceManager;
        private BaseRepository? _BaseRepository;
        private NetContextInfo? _NetContextInfo;

        #region properties
        public int SSOUserId { get; set; }
        public LoginResultInfo? LoginResultInfo { get; set; }
        /// <summary>
        /// IsCacheTimeOut lets an expired refresh date time out the item only while this is zero;
        /// this class never changes it.
        /// </summary>
        public int BeginEndRequestCount { get; set; }
        public Dorlevel64BitServiceHelper RestServiceManager
        {
            get
            {
                // The first read only constructs the helper; every later read runs a health check
                // and, if it fails or throws, kills and restarts the server, returning the same
                // instance.
                lock (lockMeDorlevel64BitService)
                {
                    if (_RestServiceManager == null)
                    {
                        _RestServiceManager = new Dorlevel64BitServiceHelper("", 0);
                    }
                    else
                    {
                        bool aliveServiceisOk;
                        try
                        {
                            aliveServiceisOk = _RestServiceManager.ServiceHealthCheck();
                        }
                        catch
                        {
                            aliveServiceisOk = false;
                        }
                        if (!aliveServiceisOk)
                        {
                            _RestServiceManager.KillServer();
                            _RestServiceManager.StartServer();
                        }
                    }
                    return _RestServiceManager;
                }
            }
        }

        public BaseRepository BaseRepository
        {
            get
            {
                lock (lockMeBaseRepo)
                {
                    if (_BaseRepository == null)
                    {
                        // If every context attempt failed, NetContextInfo is null here, and the
                        // repository is returned without caching so a later read retries.
                        var netContext = NetContextInfo;
                        if (netContext == null)
                            return new BaseRepository(netContext, RestServiceManager);
                        _BaseRepository = new BaseRepository(netContext, RestServiceManager);
                    }
                    return _BaseRepository;
                }
            }
        }

        public NetContextInfo NetContextInfo
        {
            get
            {
                lock (lockMeNetContext)
                {
                    if (_NetContextInfo == null)
                    {
                        // Up to five tries with a 200 ms sleep after each failure, all inside the
                        // lock, so five failures hold it about a second. A success is cached; if
                        // all fail the field stays null and the next read tries again.
                        for (int i = 0; i < 5; i++)
                        {
                            try
                            {
                                _NetContextInfo = RestServiceManager.GetNetContextInfo(this);
                                break;
                            }
                            catch (Exception ex)
                            {
                                LogMe.Add(ex, "");
                                Thread.Sleep(200);
                            }
                        }
                    }
                    return _NetContextInfo;
                }
            }
        }
        #endregion
        /// <summary>
        /// Any exception, including one from a helper not yet created, counts as unhealthy and
        /// gives false.
        /// </summary>
        private bool NRestServiceManagerHealtCheck()
        {
            try
            {
                return _RestServiceManager.ServiceHealthCheck();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// An NtMblException is rethrown as is; any other failure is wrapped in an NtMblException
        /// with code 500.
        /// </summary>
        private void NRestServiceManagerRestart()
        {
            try
            {
                if (_RestServiceManager == null)
                {
                    _RestServiceManager = new Dorlevel64BitServiceHelper("", 0);
                }
                else
                {
                    _RestServiceManager.KillServer();
                    _RestServiceManager.StartServer();
                }
            }
            catch (NtMblException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new NtMblException(500, "The service DorlevelRestService64.exe could not started.", ex);
            }
        }

        /// <summary>
        /// SSOUserId starts at -1 so LogIn looks it up; without a login object no credential fields
        /// are copied.
        /// </summary>
        public OAuthItem(AuthInfo? _login = null)
        {
            SSOUserId = -1;
            if (_login.isAssigned())
            {
                UserName = _login.UserName;
                Password = _login.Password;
                IdmUserName = _login.IdmUserName;
                IdmUserId = _login.IdmUserId;
                IdmToken = _login.IdmToken;
                Company = _login.Company;
                Lang = _login.Lang;
            }
        }

        /// <summary>
        /// Reading BaseRepository also builds the helper and the net context, so this warms up all
        /// three objects.
        /// </summary>
        private void PrepareObjects()
        {
            _RestServiceManager = RestServiceManager;
            _ = BaseRepository;
        }

        public bool LogIn(bool beginTrans = false)
        {
            try
            {
                // Looked up only while unset, so a repeated LogIn reuses the id.
                if (SSOUserId <= 0)
                {
                    SSOUserId = IDMHelper.Self.CheckSSOUserIDMUserMatched(IdmUserId);
                }

                // Fails with code 101 and a localized message when the company has no branches.
                if (Company.Branches.isNotAssigned() || Company.Branches.Count == 0)
                    throw new NtMblException(101, GetLang(7445, TemelsetModule.nmDorlevel));

                // Not awaited: LogIn returns true before the objects exist, and an error inside
                // the task does not reach the caller.
                Task.Run(() =>
                {
                    PrepareObjects();
                });
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// No login result means timed out. With refresh expiry 10:00 and now 10:05 it times out
        /// only when BeginEndRequestCount is 0; a null refreshExpireDate compares false, so it
        /// never expires by date.
        /// </summary>
        public bool IsCacheTimeOut()
        {
            if (LoginResultInfo.isNotAssigned() || (LoginResultInfo!.refreshExpireDate < DateTime.Now && BeginEndRequestCount == 0))
                return true;
            return false;
        }

        #region IDisposable Members
        private bool disposed = false;

        /// <summary>
        /// Cleanup runs once: stop the server and drop the helper, then delete the net session;
        /// exceptions are ignored and disposed is set either way.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                try
                {
                    if (_RestServiceManager.isAssigned())
                    {
                        _RestServiceManager.KillServer();
                        _RestServiceManager = null;
                    }
                    _BaseRepository?.NetSessionSil();
                }
                catch (Exception) { }
                finally
                {
                    disposed = true;
                }
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the same cleanup when Dispose was never called.
        /// </summary>
        ~OAuthItem()
        {
            Dispose();
        }
        #endregion
    }
}
