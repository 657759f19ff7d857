namespace AlvoDex.Model.ClientModels
{
    /// <summary>
    /// A request of the collection web client. requestType is one of RequestTypes; requestBody
    /// carries the request's own JSON.
    /// </summary>
    public class RequestFromClientModel
    {
        public int requestType { get; set; }
        public int requestDetailType { get; set; }
        public string requestBody { get; set; }
        public string accessToken { get; set; }
        public string serviceUrl { get; set; }
    }

    public class ResponseToClient
    {
        public int requestType { get; set; }
        public bool isSuccess { get; set; }
        public string message { get; set; }
        public string data { get; set; }
    }

    public class CustomerSelectModel
    {
        public int selectedAmountType { get; set; }
        public string currencyType { get; set; }
        public string customerCode { get; set; }
        public string invoiceNumber { get; set; }
        public string dorlevelGroupCode { get; set; }
        public string code1 { get; set; }
        public string code2 { get; set; }
        public string code3 { get; set; }
        public string code4 { get; set; }
        public string code5 { get; set; }
        public string department { get; set; }
        public string division { get; set; }
        public string companyNr { get; set; }
        public string firmNumber { get; set; }
    }

    public class CustomerModel
    {
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string tckn { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
    }

    /// <summary>
    /// Each list is a JSON array of {label, value} rows.
    /// </summary>
    public class GroupCodeModel
    {
        public string code1List { get; set; }
        public string code2List { get; set; }
        public string code3List { get; set; }
        public string code4List { get; set; }
        public string code5List { get; set; }
        public string dorlevelGroupCodes { get; set; }
    }
}
