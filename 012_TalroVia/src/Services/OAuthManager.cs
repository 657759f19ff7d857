/*
 * Keeps logged-in OAuth sessions in memory, keyed by AuthInfo.Key, and drops them once they time
 * out. The class is itself a timer: when TokenTimeOutMinutes is positive, each tick disposes
 * timed-out sessions and purges remembered old tokens whose expiry has passed. LogIn adds or
 * replaces a session, and the CachedData lookups also dispose a timed-out entry they find.
 * UpdateLoginResultInfo swaps in new token info and remembers the previous token until it expires,
 * so IsOldToken can recognise it. Self gives one lazily created shared instance.
 */
using TalroVia.Helpers;
using TalroVia.Models;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Timers;

namespace TalroVia.Services;

public class OAuthManager: System.Timers.Timer
{
    public OAuthManager()
    {
        this._cache = new ConcurrentDictionary<string, OAuthItem>();
        this._cacheOldTokens =new ConcurrentDictionary<string, DateTime>();
        // If the timeout is zero or negative, no handler is attached, the timer runs but sweeps
        // nothing, and sessions are only checked on lookup. With 20 minutes, Interval becomes
        // 1,200,000 ms.
        if(ConstantHelper.TokenTimeOutMinutes>0)
        {
            Interval = ConstantHelper.TokenTimeOutMinutes * 60 * 1000;
            Elapsed += OAuthManager_Elapsed;
        }
        Start();
    }

    private void OAuthManager_Elapsed(object sender, ElapsedEventArgs e)
    {
        if(_cache.isAssigned() && _cache.Keys.Count>0)
        {
            // Enumerating a ConcurrentDictionary while CheckAndDisposeCahce removes entries does
            // not throw.
            foreach(var pair in _cache)
            {
                CheckAndDisposeCahce(pair.Key, pair.Value);
            }
        }
        if (_cacheOldTokens.isAssigned() && _cacheOldTokens.Keys.Count > 0)
        {
            // An old token stays recognisable until its recorded expiry, and entries at or before
            // now are removed.
            var expireds=_cacheOldTokens.Where(x => x.Value <= DateTime.Now).Select(x=>x.Key).ToList();
            foreach(var item in expireds)
            {
                DateTime d;
                _cacheOldTokens.TryRemove(item, out d);
            }
        }
    }

    private static object lockMe = new object();

    private static OAuthManager oam;
    /// <summary>
    /// Double-checked locking: the lock is taken only while no instance exists. The second check
    /// stops two threads that both saw null from each creating a timer.
    /// </summary>
    public static OAuthManager Self
    {
        get
        {
            if (oam.isNotAssigned())
            {
                lock (lockMe)
                {
                    if (oam.isNotAssigned())
                    {
                        oam = new OAuthManager();
                    }
                }
            }
            return oam;
        }
    }

    private readonly ConcurrentDictionary<string, OAuthItem> _cache;
    private readonly ConcurrentDictionary<string, DateTime> _cacheOldTokens;

    /// <summary>
    /// A new OAuthItem is built and logged in, and on success it replaces any session under the
    /// same key. Any other failure, including the failed-login exception thrown below, reaches the
    /// caller as NtMblException code 101 with the original message.
    /// </summary>
    public BaseMobileERPResponse<OAuthItem> LogIn(AuthInfo login)
    {
        try
        {
            var oauthItem = new OAuthItem(login);
            if (oauthItem.LogIn(false))
            {
                _cache.AddOrUpdate(login.Key, oauthItem, (key, value) => oauthItem);
                return new BaseMobileERPResponse<OAuthItem>() { Data = new OAuthItem[] { oauthItem }, Result = true };
            }
            throw new Exception("Login başarız.");
        }
        catch (NtMblException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new NtMblException(101, ex.Message);
        }
    }
    /// <summary>
    /// CachedData removes a timed-out entry and returns null, and in that case nothing more happens
    /// here.
    /// </summary>
    public void LogOff(AuthInfo login)
    {
        var cached = CachedData(login);
        if (cached.isAssigned())
        {
            cached.Dispose();
            _cache.TryRemove(login.Key, out cached);
        }
    }
    public void LogOffAllClient()
    {


        // Each entry is disposed and removed on its own, and an exception from one is swallowed so
        // the rest are still logged off.
        foreach (var key in _cache.Keys)
        {
            try
            {
                OAuthItem item = null;
                _cache[key].Dispose();
                _cache.TryRemove(key, out item);
            }
            catch (Exception)
            {
            }
        }
    }
    public bool IsExists(AuthInfo login)
    {
        return _cache.ContainsKey(login.Key);
    }
    /// <summary>
    /// Removes the entry only when IsCacheTimeOut reports true. With throwExceptionIfTimeOut set,
    /// the caller then gets NtMblException 103 instead of a disposed item.
    /// </summary>
    private void CheckAndDisposeCahce(string key, OAuthItem oAuthItem, bool throwExceptionIfTimeOut=false)
    {
        if (oAuthItem.isAssigned() && oAuthItem.IsCacheTimeOut())
        {
            oAuthItem.Dispose();
            _cache.TryRemove(key, out oAuthItem);
            oAuthItem = null;
            if (throwExceptionIfTimeOut)
            {
                throw new NtMblException(103, "Token timeout");
            }
        }
    }

    /// <summary>
    /// Returns null when the key is absent or the entry had timed out. The second TryGetValue
    /// rereads the dictionary, so a just-removed entry yields null.
    /// </summary>
    public OAuthItem CachedData(AuthInfo login)
    {
        OAuthItem item = null;
        if (IsExists(login))
        {
            _cache.TryGetValue(login.Key, out item);
            if (item.isAssigned())
            {
                CheckAndDisposeCahce(login.Key, item);
                _cache.TryGetValue(login.Key, out item);
            }
        }
        return item;
    }

    public OAuthItem CachedData(string accessToken)
    {

        // A linear scan over all cached sessions matches the access token, and a timed-out match
        // throws code 103 instead of returning.
        var oAuth = this._cache.Values.Where(x => x.LoginResultInfo.Token == accessToken).Take(1).FirstOrDefault();
        if (oAuth.isAssigned())
        {
            CheckAndDisposeCahce(oAuth.Key, oAuth, true);
        }
        return oAuth;
    }
    public bool IsOldToken(string accessToken)
    {
        return _cacheOldTokens.ContainsKey(accessToken);
    }
    public OAuthItem GetCachedDataByRefreshToken(string refreshTokenId)
    {
        // Same scan as the access-token lookup, but matching the refresh token.
        var oAuth = this._cache.Values.Where(x => x.LoginResultInfo.refreshToken == refreshTokenId).Take(1).FirstOrDefault();
        if (oAuth.isAssigned())
        {
            CheckAndDisposeCahce(oAuth.Key, oAuth, true);
        }
        return oAuth;
    }
    /// <summary>
    /// Before the token info is replaced, the outgoing token is recorded with its expiry so
    /// IsOldToken can tell it from an unknown token. Tokens without an expireDate, or ones already
    /// recorded, are skipped. Nothing happens when the key is not cached.
    /// </summary>
    public void UpdateLoginResultInfo(AuthInfo login, LoginResultInfo loginResultInfo)
    {
        if (IsExists(login))
        {
            if(_cache[login.Key].LoginResultInfo.isAssigned() && !IsOldToken(_cache[login.Key].LoginResultInfo.Token))
            {
                var oldLoginResultInfo = _cache[login.Key].LoginResultInfo;
                if (oldLoginResultInfo.expireDate.HasValue)
                {
                    var expireDate = oldLoginResultInfo.expireDate.Value;
                    _cacheOldTokens.AddOrUpdate(oldLoginResultInfo.Token, expireDate, (key, value) => expireDate);
                }
            }
            _cache[login.Key].LoginResultInfo = loginResultInfo;
        }


    }
}
