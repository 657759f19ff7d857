/*
 * Makes the base client open duplex channels. Each new channel gets a fresh callback object from
 * CreateCallback, and that object is kept so subclasses can reach the one bound to the current
 * channel through CallbackRef.
 */
#region usings

using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

#endregion

namespace Dorlevel.Framework.Service.Client
{
    [ComVisible(false)]
    public abstract class NWcfClientConnectDuplexBase<T, TCallbackIntf, instanceType>
        : NWcfClientConnectBase<T, instanceType>
        where TCallbackIntf : class
        where instanceType : new()
    {
        protected abstract TCallbackIntf CreateCallback();

        private TCallbackIntf callback;

        protected TCallbackIntf CallbackRef()
        {
            return callback;
        }

        protected override T CreateChannel(string addr, TimeSpan? operationTimeout)
        {
            var cb = CreateCallback();
            // Replaced on every reconnect, so a reference taken earlier from CallbackRef may
            // belong to a closed channel.
            callback = cb;
            return NWcfClientUtils.GetChannelForDuplex<T, TCallbackIntf>(cb, addr, operationTimeout, WcfSecurityMode(), PortSharingEnabled());
        }
    }

//----------------------------
}
