/*
 * Reads and updates user notifications and sends new ones to a push notification service. The read
 * methods call InitService to load the request parameters and give the repository the caller's
 * language and session. They then build SQL through Query against a table name that the repository
 * supplies and wrap the rows in a response with Result true. ChangeStatus saves stored records one
 * by one. SendNotification maps the SSO user, stores the notification and pushes it through
 * PushNotificationServiceHelper.
 */
using Microsoft.AspNetCore.Mvc;
using TalroVia.Helpers;
using TalroVia.Models.PushNotificaiton;
using TalroVia.Interfaces;
using TalroVia.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalroVia.Services
{
    public class NotificationsService : BaseService, INotificationsService
    {
        private readonly INotificationsRepository _NotificationsRepository;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="NotificationsRepository"></param>
        public NotificationsService(INotificationsRepository NotificationsRepository)
        {
            this._NotificationsRepository = NotificationsRepository;
        }

        /// <summary>
        /// Hizmetin parametrelerini vs ayarlayacak. Diğer metodlarda kullanıyor.
        /// </summary>
        /// <param name="taskParams"></param>
        public override void InitService(TaskParams taskParams)
        {
            // The repository is given the language pack and session from Auth after the base
            // setup, so every query these methods run uses the caller's context.
            base.InitService(taskParams);
            _NotificationsRepository.SetLangPack(Auth.Lang);
            _NotificationsRepository.SetNetSession(Auth.NetContextInfo);
        }

        /// <summary>
        /// Get işlemleri için burayı kullanıyoruz
        /// </summary>
        /// <param name="taskParams"></param>
        /// <returns></returns>
        public async Task<NotificationsGetResponse> Get(TaskParams taskParams)
        {
            InitService(taskParams);

            // Notification columns are selected from the table that the repository names for list
            // requests, and those rows become Data.
            var selectQuery = Query.GenerateSelectQuery(typeof(Notification), _NotificationsRepository.GetGetRequestTableName(), false);

            var result = new NotificationsGetResponse
            {
                Result = true,
                Data = _NotificationsRepository.GetNotifications(selectQuery).ToArray()
            };

            // A second, counting query runs only when Query.qpm.Count is true and the first query
            // returned data. Count then takes _COUNT from the first row. If the count query yields
            // no rows, Count keeps its default.
            if (Query.qpm.Count && result.Data.isAssigned())
            {
                selectQuery = Query.GenerateCountQuery(typeof(Notification), _NotificationsRepository.GetGetRequestTableName(), true);
                var customSqlResponse = _NotificationsRepository.ExecuteCustomSQL(selectQuery);

                if (customSqlResponse.isAssigned() && customSqlResponse.Count() > 0)
                {
                    result.Count = customSqlResponse.First()._COUNT;
                }
            }
            return result;
        }

        /// <param name="taskParams"></param>
        /// <returns></returns>
        public async Task<ActionResult<NotificationsDetailResponse>> GetNotificationsDetail(TaskParams taskParams)
        {
            InitService(taskParams);

            // The id parameter picks the detail table, and its rows are read back as Notification
            // objects.
            var query = Query.GenerateSelectQuery(typeof(Notification), _NotificationsRepository.GetDetailTable(Params.Get("id")), false);
            var notificationDetail = _NotificationsRepository.GetNotificationsDetail(query);

            return new NotificationsDetailResponse
            {
                Result = true,
                Data = notificationDetail.ToArray()
            };
        }

        /// <param name="taskParams"></param>
        /// <returns></returns>
        public async Task<ActionResult<NotificationsDetailReportResponse>> GetNotificationsDetailReport(TaskParams taskParams)
        {
            InitService(taskParams);
            string reportId = Params.Get("id");

            // Rows are selected as NotificationDetail, but the repository returns one report
            // object. Its id is set from the request so that the single-element Data says which
            // report it describes.
            var query = Query.GenerateSelectQuery(typeof(NotificationDetail), _NotificationsRepository.GetDetailReportTable(reportId), false);
            var notificationDetailReport = _NotificationsRepository.GetNotificationsDetailReport(query);
            notificationDetailReport.id = reportId;

            return new NotificationsDetailReportResponse
            {
                Result = true,
                Data = new NotificationDetailReport[]
                {
                    notificationDetailReport,
                }
            };
        }

        /// <summary>
        /// Post işlemleri için burayı kullanıyoruz
        /// </summary>
        /// <param name="taskParams"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<ActionResult<NotificationsChangeStatusResponse>> ChangeStatus(TaskParams taskParams, NotificationsChangeStatusRequest request)
        {
            InitService(taskParams);
            List<NotificationsChangeStatus> returnList = new List<NotificationsChangeStatus>();

            // Each record is loaded by Id, given the new Status and saved, one update per record
            // in request order. The input records themselves are echoed back, so an empty request
            // gives an empty Data array.
            foreach (NotificationsChangeStatus record in request)
            {
                var notification = _NotificationsRepository.GetById(record.Id);
                notification.STATUS = record.Status;
                _NotificationsRepository.Update(notification);
                returnList.Add(record);
            }
            
            return new NotificationsChangeStatusResponse()
            {
                Result = true,
                Data = returnList.ToArray()
            };
        }

        /// <summary>
        /// Post işlemleri için burayı kullanıyoruz
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<ActionResult<NotificationsSendResponse>> SendNotification(NotificationsSendRequest request)
        {
            // InitService is not called here, so nothing in this method uses Params or Auth. If
            // the SSO user maps to no identity user id, nothing is stored or pushed, and Data is {
            // false } while Result stays true.
            string userId = IDMHelper.Self.GetIDMUserIdBySSOUserId(request.SSOUSERID);
            bool bSend = false;
            if (userId.isAssigned())
            {
                int iRetVal = _NotificationsRepository.InsertCustom(request);

                // A positive return from InsertCustom becomes the id only when the request had
                // none. For example, a return of 42 with an empty ID sets ID to "42" before the
                // push payload is built.
                if (iRetVal > 0 && request.ID.isNotAssigned())
                {
                    request.ID = iRetVal.ToString();
                }

                // Title and description go both into the visible content and into DataMap, which
                // also carries the id, type and priority. Badge is fixed at 0.
                var pushNotifReq = new PushNotifNotificationRequest
                {
                    ClientId = SSOHelper.GetSSOLicenceInfoProductIdToClientId(),
                    Content = new PushNotifSubscriptionRequestContent
                    {
                        Title = request.GetTitle(),
                        Body = request.DESCRIPTION,
                        Badge = 0,
                        DataMap = new PushNotifSubscriptionRequestContentData
                        {
                            Title = request.GetTitle(),
                            Body = request.DESCRIPTION,
                            Id = request.GetDataMapIdForPushNotifDataMap(),
                            NotificationType = request.NOTIF_TYPE,
                            Priority = request.PRIORITY,
                        }
                    },
                    UserId = userId
                };
                var pushNotifResp = PushNotificationServiceHelper.Self.Notification(pushNotifReq);
                // Data reports only whether the push call succeeded.
                bSend = pushNotifResp.Success;
            }


            return new NotificationsSendResponse
            {
                Result = true,
                Data = new bool[] { bSend }
            };
        }
    }
}
