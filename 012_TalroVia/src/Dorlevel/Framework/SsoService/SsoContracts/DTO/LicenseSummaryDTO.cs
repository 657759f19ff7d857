using System;
using System.Runtime.Serialization;
using Dorlevel.Framework.SsoService.SsoContracts.Enums;

namespace Dorlevel.Framework.SsoService.SsoContracts.DTO;

/// <summary>
/// One licensed package, returned by GetLicences inside GetLicensesResponse.
/// </summary>
[DataContract]
public class LicenseSummaryDTO
{
    [DataMember]
    public string CustomerNo { get; set; }
    [DataMember]
    public int PackageId { get; set; }
    [DataMember]
    public string PackageName { get; set; }
    [DataMember]
    public int ProductId { get; set; }
    [DataMember]
    public string ProductName { get; set; }
    [DataMember]
    public LicenseModuleDTO[] Modules { get; set; }
    [DataMember]
    public LogoLicenseSummaryDTO LogoLicenseSummary { get; set; }
}

/// <summary>
/// A module of the package; callers look modules up by ModuleId.
/// </summary>
[DataContract]
public class LicenseModuleDTO
{
    [DataMember]
    public int ModuleId { get; set; }
    [DataMember]
    public string ModuleName { get; set; }
}

/// <summary>
/// The product side of the licence: its category and the licence check result.
/// </summary>
[DataContract]
public class LogoLicenseSummaryDTO
{
    [DataMember]
    public ProductCategory ProductCategory { get; set; }
    [DataMember]
    public LogoLicenseResultDTO LogoLicenseResult { get; set; }
}
