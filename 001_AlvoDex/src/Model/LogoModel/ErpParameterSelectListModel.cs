namespace AlvoDex.Model.LogoModel
{
    /// <summary>
    /// Each list is a JSON array of {label, value} rows; Tiger fills the special and authorization
    /// codes, Dorlevel the reference and voucher series codes.
    /// </summary>
    public class ErpParameterSelectListModel
    {
        public string ProjectCodes { get; set; }
        public string SalesmanCodes { get; set; }
        public string SpecialCodes { get; set; }
        public string AuthCodes { get; set; }
        public string ReferenceCodes { get; set; }
        public string DekontSerialCodes { get; set; }
    }
}
