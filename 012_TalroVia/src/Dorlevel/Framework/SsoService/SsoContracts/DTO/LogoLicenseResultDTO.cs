using System;
using Dorlevel.Framework.SsoService.SsoContracts.Enums;
using System.Runtime.Serialization;

namespace Dorlevel.Framework.SsoService.SsoContracts.DTO;

/// <summary>
/// Licence check result, returned inside AddLoginResponse next to the LoginDTO.
/// </summary>
[DataContract]
public class LogoLicenseResultDTO
{
    /// <summary>
    /// WarnDays and AllowedDays are whole-day counts.
    /// </summary>
    [DataMember]
    public int WarnDays { get; set; }
    [DataMember]
    public int AllowedDays { get; set; }
    [DataMember]
    public DateTime ExpireDate { get; set; }
    [DataMember]
    public LogoLicenseExpireResult ExpireResult { get; set; }
    [DataMember]
    public string Message { get; set; }
    /// <summary>
    /// EXEC spk_GetAdminParam N'Upgrv' sorgusu ile elde edilen MaintenanceValidityDate
    /// ve bunun -15 günü.
    /// </summary>
    [DataMember]
    public DateTime ContractExpireDate { get; set; }
    /// <summary>
    /// LogoCloudLicenceService Provision.serviceExpirationDate
    /// </summary>
    [DataMember]
    public DateTime SubscriptionExpireDate { get; set; }
}
