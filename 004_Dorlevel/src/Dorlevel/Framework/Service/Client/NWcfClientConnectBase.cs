/*
 * Keeps one shared WCF channel of contract T to a net.tcp endpoint, opens it lazily and runs calls
 * through it. Connect and CheckIfConnected create the channel under ConnectLock through
 * CreateChannel and block until it settles. Call and AsyncCall check the connection first, then
 * hand the channel to NWcfClientUtils. A synchronous call that fails with a communication error is
 * retried once on a fresh channel, and a channel that faults after opening reconnects itself to
 * the same address. Subclasses supply the config key and trace texts, and may override channel
 * creation, security mode and port sharing.
 */
#region usings

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using Dorlevel.Framework.Diagnostics.Tracing;
using Dorlevel.Framework.Types;
using Dorlevel.Framework.Utils.Extensions;

#endregion

namespace Dorlevel.Framework.Service.Client
{
    [ComVisible(false)]
    public abstract class NWcfClientConnectBase<T, instanceType> : IDisposable
        where instanceType : new()
    {
        /// <summary>
        /// Returns the shared instance of the concrete client type held by NSingleton.
        /// </summary>
        public static instanceType Instance()
        {
            return NSingleton<instanceType>.Instance();
        }

        /// <summary>
        /// Config key that GetEndPointAddress resolves when Connect is given no address.
        /// </summary>
        protected abstract string GetClientConnAddrKey();

        protected abstract string Msg_EndPointNotFoundException();

        protected abstract string Msg_ServiceClosing();

        protected abstract string Msg_ServiceClosed();

        protected abstract string Msg_ServiceFaulted();

        /// <summary>
        /// An empty address falls back to the configured one. If a channel is already held it is
        /// kept, even when a different address is passed.
        /// </summary>
        public void Connect(string address = "")
        {
            ConnectToService(address);
        }

        public void Disconnect()
        {
            TryCloseConnection();
        }

        public string EndPointAddress() => curAddress;

        /// <summary>
        /// Checks only whether a channel object is held, not its communication state.
        /// </summary>
        public bool IsReady() => wcfService.Assigned();

        public bool CheckIfConnected()
        {
            // The fast path takes no lock. Otherwise a connect is attempted with the configured
            // address.
            if (IsReady()) return true;
            return ConnectToService();
        }

        public void Call(
            NWcfClientUtils.CallDelegate<T> callDelegate
            , NWcfClientUtils.ErrorDelegate errorDlg
            , bool isDuplex = false
            , byte maxRetries = 0
            , bool closeConnectionAfterCall = false
        )
        {
            try
            {
                // Returns silently when no address can be found, and errorDlg is not called in
                // that case.
                if (!CheckIfConnected()) return;
                var err = Internal_SynchCall(callDelegate, errorDlg, isDuplex, maxRetries, closeConnectionAfterCall);
                // Only one retry is made. A CommunicationException that is not a FaultException
                // means the channel broke, and Internal_SynchCall has already dropped it, so
                // CheckIfConnected opens a new one. The second call's error is not examined.
                if (IsCommunicationException(err) && CheckIfConnected())
                    Internal_SynchCall(callDelegate, errorDlg, isDuplex, maxRetries, closeConnectionAfterCall);
            }
            catch (Exception error)
            {
                // Exceptions from connecting go to errorDlg, and the channel is dropped so the
                // next call reconnects.
                errorDlg(error);
                Disconnect();
            }
        }

        public void AsyncCall(
            NWcfClientUtils.CallDelegate<T> callDelegate
            , NWcfClientUtils.ErrorDelegate errorDlg
            , NWcfClientUtils.NotificationDelegate ntfDlg
            , bool isDuplex = false
            , byte maxRetries = 0
            , bool closeConnectionAfterCall = false
        )
        {
            try
            {
                if (!CheckIfConnected()) return;
                // Errors are traced and forwarded to errorDlg. Unlike Call, nothing is retried
                // here, and the catch below does not disconnect.
                NWcfClientUtils.AsyncCall(
                    (ICommunicationObject)wcfService
                    , callDelegate
                    , message => NTrace.Instance().Info(message)
                    , error =>
                    {
                        NTrace.Instance().Error(error);
                        errorDlg(error);
                    }
                    , ntfDlg
                    , isDuplex
                    , maxRetries
                    , closeConnectionAfterCall
                );
            }
            catch (Exception error)
            {
                errorDlg(error);
            }
        }

        public void Dispose()
        {
            Disconnect();
            GC.SuppressFinalize(this);
        }

        ~NWcfClientConnectBase()
        {
            // All exceptions are swallowed because an exception escaping a finalizer ends the
            // process.
            try
            {
                Disconnect();
            }
            catch (Exception)
            {
            }
        }

//Internals

        private T wcfService;
        /// <summary>
        /// Address of the current channel, or empty when none is held.
        /// </summary>
        private string curAddress = string.Empty;
        /// <summary>
        /// Serialises opening and closing, so two threads cannot create two channels or close the
        /// same one twice.
        /// </summary>
        private readonly object ConnectLock = new object();


        /// <summary>
        /// Callers hold ConnectLock. The BeforeDisconnect hook runs before the channel closes, and
        /// only then are the channel and address cleared. Close failures are traced and rethrown
        /// wrapped.
        /// </summary>
        private void Internal_TryCloseConnection()
        {
            try
            {
                if (wcfService.NotAssigned()) return;

                BeforeDisconnect();
                NWcfServiceUtils.CloseConnection((ICommunicationObject)wcfService);
                wcfService = default(T);
                curAddress = string.Empty;
            }
            catch (Exception error)
            {
                NTrace.Instance().Error("Bağlantı kapatılırken hata oluştu.", error);
                throw new Exception("Bağlantı kapatılırken hata oluştu.", error);
            }
        }

        private void TryCloseConnection()
        {
            // Double-checked: the cheap test runs outside the lock and is repeated inside, since
            // another thread may have closed the channel meanwhile.
            if (!IsReady()) return;
            lock (ConnectLock)
            {
                if (!IsReady()) return;
                Internal_TryCloseConnection();
            }
        }

        private string TryReadEndpointAddress(string endPointAddr)
        {
            try
            {
                var addr = endPointAddr.Assigned() ? endPointAddr : GetEndPointAddress();
                if (addr.NotAssigned()) throw new OperationCanceledException();
                if (!addr.StartsWith("net.tcp:")) addr = "net.tcp:" + addr;
                return addr;
            }
            catch
            {
                NTrace.Instance().Error(Msg_EndPointNotFoundException());
                return string.Empty;
            }
        }

        private bool ConnectToService(string endPointAddr = "")
        {
            if (IsReady()) return true;
            lock (ConnectLock)
            {
                if (IsReady()) return true;
                Internal_TryCloseConnection();
                try
                {
                    var addr = TryReadEndpointAddress(endPointAddr);
                    if (addr.NotAssigned()) return false;

                    // Set by Opened, Closed or Faulted; the WaitOne below returns once any of them
                    // has fired.
                    var instanceUnloaded = new AutoResetEvent(false);
                    var opened = false;
                    curAddress = addr;

                    // With a debugger attached the operation timeout is unlimited, so pausing in
                    // the service does not time out calls; otherwise null is passed.
                    wcfService = CreateChannel(addr, Debugger.IsAttached ? TimeSpan.MaxValue : (TimeSpan?)null);

                    ((ICommunicationObject)wcfService).Closing += (sender, e) => { NTrace.Instance().Warn(Msg_ServiceClosing()); };
                    ((ICommunicationObject)wcfService).Closed += (sender, e) =>
                    {
                        instanceUnloaded.Set();
                        instanceUnloaded.Dispose();
                        NTrace.Instance().Warn(Msg_ServiceClosed());
                    };
                    ((ICommunicationObject)wcfService).Faulted += (sender, e) =>
                    {
                        // A fault before Opened only wakes the waiter. A fault on an open channel
                        // closes it and reconnects to the same address, which is copied first
                        // because closing clears curAddress. Reconnect errors are swallowed inside
                        // this event handler.
                        instanceUnloaded.Set();
                        NTrace.Instance().Warn(Msg_ServiceFaulted());
                        if (!opened) return;
                        var addr2 = curAddress;
                        try
                        {
                            TryCloseConnection();
                            ConnectToService(addr2);
                        }
                        catch (Exception)
                        {
                        }
                    };
                    ((ICommunicationObject)wcfService).Opened += (sender, e) => { opened = true; instanceUnloaded.Set(); };

                    ((ICommunicationObject)wcfService).Open();
                    instanceUnloaded.WaitOne();
                }
                catch (Exception error)
                {
                    (wcfService as ICommunicationObject)?.Abort();
                    wcfService = default(T);
                    curAddress = string.Empty;
                    NTrace.Instance().Error(error);
                    throw new Exception("Error on connecting to service", error);
                }

                // True once a channel object is held, even if it closed or faulted during the
                // wait.
                return IsReady();
            }
        }

        private Exception Internal_SynchCall(NWcfClientUtils.CallDelegate<T> callDelegate
            , NWcfClientUtils.ErrorDelegate errorDlg
            , bool isDuplex
            , byte maxRetries
            , bool closeConnectionAfterCall)
        {
            // Records the last error passed to the error callback, so Call can decide whether to
            // retry. It stays null when nothing was reported.
            Exception lastError = null;
            var success = NWcfClientUtils.SynchCall(
                (ICommunicationObject)wcfService
                , callDelegate
                , message => NTrace.Instance().Info(message)
                , error =>
                {
                    lastError = error;
                    NTrace.Instance().Error(error);
                    errorDlg(error);
                }
                , isDuplex
                , maxRetries
                , closeConnectionAfterCall
            );

            // A failed call drops the channel, so the next CheckIfConnected opens a new one.
            if (!success) Disconnect();
            return lastError;
        }

        private bool IsCommunicationException(Exception ex)
        {
            // FaultException derives from CommunicationException, so it is excluded explicitly: a
            // fault comes from the service itself, and reconnecting would not change it.
            return ex is CommunicationException && !(ex is FaultException);
        }

//alt sınıflar eğer Duplex kullanıyorsa CreateChannel metodunu override edip GetChannelForDuplex metodu ile öğeleri yaratıyor
        protected virtual T CreateChannel(string addr, TimeSpan? operationTimeout)
        {
            // Opens a plain, non-duplex channel using the security mode and port-sharing settings
            // below.
            return NWcfClientUtils.GetChannel<T>(addr, operationTimeout, WcfSecurityMode(), PortSharingEnabled());
        }

        protected virtual string GetEndPointAddress()
        {
            return NWcfServiceUtils.GetEndpointAddress(GetClientConnAddrKey());
        }

        /// <summary>
        /// Hook that runs just before the channel is closed, while it is still held.
        /// </summary>
        protected virtual void BeforeDisconnect()
        {
        }

        protected virtual bool PortSharingEnabled()
        {
            return true;
        }

        protected virtual System.ServiceModel.SecurityMode WcfSecurityMode()
        {
            return SecurityMode.None;
        }

        private class InstanceClass : NSingleton<instanceType>
        {
        }
    }

//----------------------------
}
