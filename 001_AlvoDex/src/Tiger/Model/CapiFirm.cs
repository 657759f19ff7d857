/*
 * Plain data holder for the firm and user profile that Tiger.Db.Capifirm.Select fills; only IsVkn
 * is computed.
 */
using System;

namespace AlvoDex.Tiger.Model
{
    public class CapiFirm
    {
        public string Name { get; set; }
        public string TaxNumber { get; set; }
        public string Title { get; set; }
        public string OfficialTitle { get; set; }
        public byte LocalCurrencyId { get; set; }
        public byte LocalCType { get; set; }
        public bool AcceptEInvoice { get; set; }
        public bool UseEArchive { get; set; }
        /// <summary>
        /// Any non-zero FirmType reads as true and a null one as false. Select stores -1 for a NULL
        /// column, so that case also reads true, while 0 matches the branch where Select takes
        /// EMPLOYERIDTCNO.
        /// </summary>
        public bool IsVkn => Convert.ToBoolean(FirmType.GetValueOrDefault());
        public int? FirmType { get; set; }
        public string UserEmail { get; set; }
        public string UserKeyMd5 { get; set; }
        public int UserLogicalRef { get; set; }
        public string UserName { get; set; }
        public string UserSurname { get; set; }
        public string UserPhone { get; set; }
        public string FirmShortName { get; set; }
        public string Address { get; set; }
        public string District { get; set; }
        public string TaxOffice { get; set; }
        public string WebAddress { get; set; }
        public string Fax { get; set; }
        public string City { get; set; }
    }
}
