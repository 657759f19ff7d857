/*
 * Builds WCF NetTcp client proxies, either request/reply or duplex with a callback, and runs calls
 * on them with error reporting and retries. GetChannel and GetChannelForDuplex configure a binding
 * and factory, then hand off to GetProxy, which applies the optional per-call timeout. SynchCall
 * repeats InternalCall, which returns a failure as an exception object instead of throwing it.
 * AsyncCall runs SynchCall on a long-running task queued to one shared scheduler, and records the
 * task in a lock-guarded static list. AbortAsyncCalls cancels the shared token, waits for the
 * recorded tasks, then clears the list and replaces the token source so that later AsyncCall calls
 * start uncancelled.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Dorlevel.Framework.Utils.Extensions;

namespace Dorlevel.Framework.Service.Client
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class NWcfClientUtils
    {
        #region Client Methods
        /// <summary>
        /// Creates a channel from the given factory. OperationTimeout is set only when Assigned()
        /// reports a value; otherwise the channel keeps its default. The cast to IContextChannel
        /// works because WCF channel proxies implement that interface.
        /// </summary>
        static TSrvIntf GetProxy<TSrvIntf>(ChannelFactory<TSrvIntf> factory, TimeSpan? operationTimeout)
        {
            var proxyObject = factory.CreateChannel();

            if (operationTimeout.Assigned())
                ((IContextChannel)proxyObject).OperationTimeout = operationTimeout.Value;

            return proxyObject;
        }

        /// <summary>
        /// Size limits and reader quotas are raised to Int32.MaxValue so large messages are not
        /// rejected. ReceiveTimeout is set to MaxValue so an idle channel is not timed out. Each
        /// call builds a new factory, and the method keeps no reference to it beyond the returned
        /// proxy.
        /// </summary>
        public static TSrvIntf GetChannel<TSrvIntf>(string address, TimeSpan? operationTimeout = null, SecurityMode security = SecurityMode.None, bool portSharingEnabled = true)
        {
            var binding = new NetTcpBinding(security);
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.PortSharingEnabled = portSharingEnabled;
            binding.ReaderQuotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = Int32.MaxValue, MaxArrayLength = Int32.MaxValue, MaxBytesPerRead = Int32.MaxValue, MaxDepth = Int32.MaxValue, MaxNameTableCharCount = Int32.MaxValue};

            var ChannelFactory = new ChannelFactory<TSrvIntf>(binding, new EndpointAddress(address));
            return GetProxy<TSrvIntf>(ChannelFactory, operationTimeout);
        }

        /// <summary>
        /// The callback is wrapped in an InstanceContext so that messages the server sends back are
        /// dispatched to it. The reliable session is ordered and has an infinite inactivity
        /// timeout, so the duplex session is not dropped while idle. Opening and closing are
        /// limited to 20 s, and each send to 40 s.
        /// </summary>
        public static TSrvIntf GetChannelForDuplex<TSrvIntf, TCallbackIntf>(TCallbackIntf callback, string address, TimeSpan? operationTimeout = null, SecurityMode security = SecurityMode.None, bool portSharingEnabled = true)
        {
            var serviceRef = new InstanceContext(callback);

            var binding = new NetTcpBinding(security);
            binding.OpenTimeout = TimeSpan.FromSeconds(20);
            binding.CloseTimeout = TimeSpan.FromSeconds(20);
            binding.SendTimeout = TimeSpan.FromSeconds(40);
            binding.ReceiveTimeout = TimeSpan.MaxValue;
            binding.ReliableSession.Enabled = true;
            binding.ReliableSession.Ordered = true;
            binding.ReliableSession.InactivityTimeout = TimeSpan.MaxValue;
            binding.MaxBufferPoolSize = Int32.MaxValue;
            binding.MaxBufferSize = Int32.MaxValue;
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            binding.PortSharingEnabled = portSharingEnabled;
            binding.ReaderQuotas = new XmlDictionaryReaderQuotas { MaxStringContentLength = Int32.MaxValue, MaxArrayLength = Int32.MaxValue, MaxBytesPerRead = Int32.MaxValue, MaxDepth = Int32.MaxValue, MaxNameTableCharCount = Int32.MaxValue };

            var ChannelFactory = new DuplexChannelFactory<TSrvIntf>(serviceRef, binding, new EndpointAddress(address));
            return GetProxy<TSrvIntf>(ChannelFactory, operationTimeout);
        }
        #endregion

        #region Synch Call

        public delegate void CallDelegate<T>(T proxy);
        /// <summary>
        /// Never throws; it returns null on success or the caught exception. Only non-duplex
        /// proxies with the check flag set are opened (and only from the Created state) and closed
        /// afterwards, so duplex proxies stay open for callbacks. If codeBlock throws, the Close
        /// step is skipped.
        /// </summary>
        static Exception InternalCall<ISvcProxy>(ICommunicationObject proxy, CallDelegate<ISvcProxy> codeBlock, bool isDuplex, bool checkProxyBeforeAfterCall)
        {
            Exception res = null;
            try
            {
                if (isDuplex == false && checkProxyBeforeAfterCall == true)
                {
                    if (proxy.State == CommunicationState.Created)
                        proxy.Open();
                }

                codeBlock((ISvcProxy)proxy);

                if (isDuplex == false && checkProxyBeforeAfterCall == true)
                    proxy.Close();
            }
            catch (Exception exc)
            {
                res = exc;
            }

            return res;
        }

        public delegate void MessageDelegate(string message);
        public delegate void ErrorDelegate(Exception e);
        /// <summary>
        /// Returns true only if the last attempt succeeded. Only connection errors (server too
        /// busy, channel terminated, endpoint not found) are retried, up to maxRetryCount + 1
        /// attempts in total. Example with maxRetryCount = 2: attempt 1 fails and waits 1 s,
        /// attempt 2 fails and waits 2 s, attempt 3 fails and reports the final notice. After that
        /// callCount is 3 and the loop exits. With the default of 0 there is a single attempt and
        /// no message. Other errors go to errorHandler once and return false.
        /// </summary>
        public static bool SynchCall<ISvcProxy>(this ICommunicationObject proxy, CallDelegate<ISvcProxy> codeBlock, MessageDelegate messageHandler, ErrorDelegate errorHandler, bool isDuplex, byte maxRetryCount = 0, bool checkProxyBeforeAfterCall = true)
        {
            Exception errModel = null;
            byte callCount = 0;
            do
            {
                errModel = InternalCall<ISvcProxy>(proxy, codeBlock, isDuplex, checkProxyBeforeAfterCall);
                if (errModel.NotAssigned()) break;//Call was success, go out of the loop
                else
                {
                    // A server fault that carries ExceptionDetail is classified by the server-side
                    // exception type name in Detail.Type. A local exception is classified by its
                    // own full type name.
                    string errCode = (errModel is FaultException<ExceptionDetail>) ? (errModel as FaultException<ExceptionDetail>).Detail.Type : errModel.GetType().FullName;
                    // A timeout returns false at once, without calling errorHandler and without
                    // retrying.
                    if (errCode == typeof(TimeoutException).FullName) return false;

                    bool isConnectionError = errCode == typeof(System.ServiceModel.ServerTooBusyException).FullName
                                                || errCode == typeof(System.ServiceModel.ChannelTerminatedException).FullName
                                                    || errCode == typeof(System.ServiceModel.EndpointNotFoundException).FullName;

                    // errorHandler is called for every failed attempt that is not a timeout,
                    // including connection errors that are retried afterwards.
                    errorHandler(errModel);//Publish error to client
                    if (isConnectionError == false) break;//Synch call will interrupted. Dont retry to call.

                    if (callCount < maxRetryCount)
                    {
                        // The number in the message is the same number of seconds the next line
                        // sleeps, so waits grow 1 s, 2 s, 3 s and so on.
                        messageHandler(string.Format("{0} sn. içerisinde tekrar deneniyor...", callCount + 1));
                        Thread.Sleep(TimeSpan.FromSeconds(callCount + 1));//Then sleep some seconds and try again..
                    }
                    else if (callCount > 0)
                    {
                        messageHandler("Maksimum tekrar deneme sayısı aşıldı. İşlem iptal ediliyor.");
                    }


                    callCount++;
                }
            }
            while (callCount <= maxRetryCount) ;


            return errModel.NotAssigned();
        }
        #endregion


        #region Async Call

        /// <summary>
        /// Shared by all AsyncCall tasks. AbortAsyncCalls cancels it and then replaces it.
        /// </summary>
        static CancellationTokenSource ct = new CancellationTokenSource();
        /// <summary>
        /// Holds tasks that may still be running. It is read and changed only under taskListObj.
        /// </summary>
        static List<Task> taskList = new List<Task>();
        static object taskListObj = new object();
        /// <summary>
        /// Every AsyncCall task is queued to this single scheduler instance.
        /// </summary>
        static NServiceScheduler scheduler = new NServiceScheduler();


        /// <summary>
        /// Completed tasks are pruned on each add, so the list holds only tasks that were not
        /// finished at that moment.
        /// </summary>
        static void StoreTask(Task task)
        {
            lock (taskListObj)
            {
                taskList.RemoveAll(t => t.IsCompleted);
                taskList.Add(task);
            }
        }

        public delegate void NotificationDelegate();
        /// <summary>
        /// Returns immediately; the outcome reaches the caller only through the handlers.
        /// connectionErrorHandler fires whenever SynchCall returns false: on a timeout, after
        /// retries run out, and also after a non-connection error. closeConAfterCall is passed on
        /// as InternalCall's open/close check flag.
        /// </summary>
        public static void AsyncCall<ISvcProxy>(this ICommunicationObject proxy, CallDelegate<ISvcProxy> codeBlock, MessageDelegate messageHandler, ErrorDelegate errorHandler, NotificationDelegate connectionErrorHandler, bool isDuplex, byte maxRetryCount = 0, bool closeConAfterCall = true)
        {
            var tcs = new TaskCompletionSource<object>();
            Task task = Task.Factory.StartNew(() =>
            {
                try
                {
                    // A task that starts after cancellation does nothing.
                    if (ct.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                        return;
                    }

                    // While the call runs, cancelling the token aborts this worker thread.
                    // Disposing the registration afterwards stops a later cancel from aborting the
                    // thread once it has moved on.
                    using (ct.Token.Register(Thread.CurrentThread.Abort))
                    {
                        if (SynchCall<ISvcProxy>(proxy, codeBlock, messageHandler, errorHandler, isDuplex, maxRetryCount, closeConAfterCall) == false)
                            connectionErrorHandler();

                        tcs.SetResult(null);
                    }
                }
                catch (Exception e)
                {
                    // An abort caused by cancellation arrives here as ThreadAbortException.
                    if (ct.IsCancellationRequested || e is ThreadAbortException)
                        tcs.TrySetCanceled();
                    else
                        tcs.TrySetException(e);
                }
            }
            , ct.Token
            , TaskCreationOptions.LongRunning
            , scheduler);

            StoreTask(task);
        }

        /// <summary>
        /// Holds the task-list lock for the whole abort, so StoreTask cannot add tasks in the
        /// meantime. successHandler runs when every recorded task has finished. An
        /// OperationCanceledException also counts as success; any other exception goes to
        /// errorHandler.
        /// </summary>
        public static void AbortAsyncCalls(NotificationDelegate successHandler, ErrorDelegate errorHandler)
        {
            lock (taskListObj)
            {
                try
                {
                    // Cancelling runs the registered callbacks, which aborts threads that are in
                    // the middle of a call.
                    ct.Cancel(false);
                    // The method waits on continuations rather than on the tasks themselves. A
                    // continuation completes whether its task succeeded, faulted or was cancelled,
                    // so a failed call does not make WaitAll throw.
                    Task.WaitAll(taskList.ConvertAll(t => t.ContinueWith(_ => { }, TaskScheduler.Default)).ToArray());
                    successHandler();
                }
                catch (Exception taskExc)
                {
                    if (!(taskExc is OperationCanceledException))
                        errorHandler(taskExc);
                    else
                        successHandler();
                }
                finally
                {
                    taskList.Clear();
                    // A fresh source is needed because a cancelled CancellationTokenSource stays
                    // cancelled. Without it, every later AsyncCall would exit at once.
                    ct = new CancellationTokenSource();
                }
            }
        }
        #endregion
    }
}
