/*
 * WCF service behaviour, also usable as a configuration extension element, that installs itself as
 * the error handler on each channel dispatcher of the host. Unhandled exceptions from operations
 * are traced in HandleError and turned into a fault in ProvideFault. The fault's reason is the
 * exception message, and it carries full ExceptionDetail only when IncludeExceptionDetails is set.
 */
#region usings

using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Dorlevel.Framework.Diagnostics.Tracing;
using Dorlevel.Framework.Types;

#endregion

namespace Dorlevel.Framework.Service
{
    [ComVisible(false)]
    public class NServiceErrorBehaviour : BehaviorExtensionElement, IErrorHandler, IServiceBehavior
    {
        /// <summary>
        /// The value is copied into each behaviour object that CreateBehavior builds from
        /// configuration.
        /// </summary>
        private bool _includeExceptionDetails;

        public bool IncludeExceptionDetails
        {
            get { return _includeExceptionDetails; }
            set { _includeExceptionDetails = value; }
        }

        public override Type BehaviorType
        {
            // Returns the runtime type, so a derived class registers itself rather than this base.
            get { return GetType(); }
        }

        protected override object CreateBehavior()
        {
            return new NServiceErrorBehaviour { IncludeExceptionDetails = IncludeExceptionDetails };
        }

        #region IErrorHandler Members

        public bool HandleError(Exception error)
        {
            NTrace.Instance().Error($"Unhandled exception encountered. Exception is handled and converted into '{typeof(FaultException).Name}'. Details are : ", error);
            // we return true because we’ve handled the error (loggin it) and need no furter eror handling
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // Example: an exception with message "Bad id" reaches the client as a plain
            // FaultException with reason "Bad id" when the flag is false. When it is true, it
            // arrives as FaultException<ExceptionDetail> carrying the exception type and stack
            // trace.
            FaultException faultException = IncludeExceptionDetails ? new FaultException<ExceptionDetail>(new ExceptionDetail(error), error.Message) : new FaultException(error.Message);

            var messageFault = faultException.CreateMessageFault();

            // The given MessageVersion is used, so the fault matches the channel's envelope
            // version.
            fault = Message.CreateMessage(version, messageFault, faultException.Action);
        }

        #endregion

        #region IServiceBehavior Members

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // Runs when the host opens. The same instance becomes the error handler of every
            // dispatcher, so all endpoints share one IncludeExceptionDetails setting.
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        #endregion
    }
}
