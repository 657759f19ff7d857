/*
 * Holds one license record: the customer number, the package, the product and its category, and
 * the subscription and contract expiry dates.
 */
using System;

namespace TalroVia.Models;

public class SSOLicenseInfo
{
    public string CustomerNo { get; set; }
    public int PackageId { get; set; }
    public string PackageName { get; set; }
    public int ProductId { get; set; }
    public string ProductName { get; set; }
    public Dorlevel.Framework.SsoService.SsoContracts.Enums.ProductCategory ProductCategory { get; set; }
    public DateTime SubscriptionExpireDate { get; set; }
    public DateTime ContractExpireDate { get; set; }
}
