/*
 * Keeps a device's push-notification subscription in step between the remote push service, reached
 * through PushNotificationServiceHelper, and a local repository of Subscription records. Each
 * public method first calls InitService and then replaces the request's SSOUSERID with the
 * caller's. Subscribing removes any conflicting registration by unsubscribing it before
 * subscribing again. Local records are added or deleted only after the remote call reports
 * Success.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using TalroVia.Models.PushNotificaiton;

namespace TalroVia.Services
{
    public class SubscriptionService : BaseService, ISubscriptionService
    {
        private readonly ISubscriptionRepository _SubscriptionRepository;

        public SubscriptionService(ISubscriptionRepository subscriptionRepository)
        {
            _SubscriptionRepository = subscriptionRepository;
        }

        public override void InitService(TaskParams taskParams)
        {
            base.InitService(taskParams);
            _SubscriptionRepository.SetLangPack(Auth.Lang);
        }

        public async Task<ActionResult<SubscribeResponse>> SubscribeDevice(TaskParams taskParams, SubscribeRequest request)
        {
            InitService(taskParams);
            // Any SSOUSERID sent in the request is replaced, so the subscription is recorded for
            // the authenticated SSO user.
            request.Device.SSOUSERID = Auth.SSOUserId;

            SubscribeResponse response = new() { Result = true };

            var subscription = _SubscriptionRepository.GetById(request.Device.ID);

            // A record already exists for this device ID. If both its owner and its token match
            // the request, nothing is called, Data is left unset and Result stays true.
            if (subscription.isAssigned())
            {
                if (subscription.SSOUSERID != request.Device.SSOUSERID || subscription.TOKEN != request.Device.TOKEN)
                {
                    // The old registration is removed under the stored owner's SSO user ID, so
                    // UnsubscribeDevice looks up that owner's IDM user ID when it differs from the
                    // caller's.
                    this.UnsubscribeDevice(new()
                    {
                        ID = request.Device.ID,
                        SSOUSERID = subscription.SSOUSERID,
                        TOKEN = request.Device.TOKEN
                    });

                    response.Data = new[]
                    {
                        this.SubscribeDevice(request.Device)
                    };
                }
            }
            else
            {
                // There is no record for this device ID, so a record holding the same token under
                // another device ID is unsubscribed before the new registration.
                subscription = _SubscriptionRepository.GetByToken(request.Device.TOKEN);

                if (subscription.isAssigned())
                {
                    this.UnsubscribeDevice(new()
                    {
                        ID = subscription.ID,
                        SSOUSERID = subscription.SSOUSERID,
                        TOKEN = subscription.TOKEN
                    });
                }
                response.Data = new[]
                {
                    this.SubscribeDevice(request.Device)
                };
            }

            return response;
        }

        /// <summary>
        /// Sends the subscription with the caller's IDM user ID and stores the device locally only
        /// when the response reports Success. It returns false otherwise, including when the
        /// response is null.
        /// </summary>
        private bool SubscribeDevice(Subscription device)
        {
            bool result = false;

            PushNotificationServiceHelper pushNotifHelper = new();

            var subscriptionRequest = new PushNotifSubscriptionRequest
            {
                ClientId = SSOHelper.GetSSOLicenceInfoProductIdToClientId(),
                DeviceId = device.ID,
                DeviceModel = device.MODEL,
                DeviceOSType = device.DEVICEOSTYPE,
                IdmUser = true,
                Token = device.TOKEN,
                UserId = Auth.IdmUserId
            };

            PushNotifSubscriptionResponse response = null;

            try
            {
                response = PushNotificationServiceHelper.Self.Subscribe(subscriptionRequest);                
            }
            catch (Exception)
            {
                // If the first Subscribe throws, the device's existing registration is removed and
                // Subscribe is tried once more. An exception from that retry propagates to the
                // caller.
                this.UnsubscribeDevice(new()
                {
                    ID = device.ID,
                    SSOUSERID = device.SSOUSERID,
                    TOKEN = device.TOKEN
                });

                response = PushNotificationServiceHelper.Self.Subscribe(subscriptionRequest);
            }

            if (response != null && response.Success)
            {
                _SubscriptionRepository.Add(device);

                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        public async Task<ActionResult<UnsubscribeResponse>> UnsubscribeDevice(TaskParams taskParams, UnsubscribeRequest request)
        {
            InitService(taskParams);
            request.Device.SSOUSERID = Auth.SSOUserId;

            UnsubscribeResponse response = new() { Result = true };

            response.Data = new[]
            {
                this.UnsubscribeDevice(request.Device)
            };

            return response;
        }

        private bool UnsubscribeDevice(Unsubscription device)
        {
            bool result = false;
            string IdmUserId = Auth.IdmUserId;

            // Only the internal calls from SubscribeDevice can pass another user's SSOUSERID. In
            // that case the IDM user ID for that user is looked up instead of using the caller's.
            if(Auth.SSOUserId != device.SSOUSERID)
            {
                IdmUserId = IDMHelper.Self.GetIDMUserIdBySSOUserId(device.SSOUSERID.ToString());
            }

            var response = PushNotificationServiceHelper.Self.Unsubscribe(new PushNotifUnsubscriptionRequest
            {
                ClientId = SSOHelper.GetSSOLicenceInfoProductIdToClientId(),
                DeviceId = device.ID,
                UserId = IdmUserId
            });

            if (response != null && response.Success)
            {
                // The local record is deleted only after the remote unsubscribe succeeds. When no
                // local record exists, the result is still true.
                var subscription = _SubscriptionRepository.GetById(device.ID);

                if (subscription.isAssigned())
                {
                    _SubscriptionRepository.Delete(subscription);
                }

                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }
    }
}
