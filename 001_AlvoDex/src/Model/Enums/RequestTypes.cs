/*
 * Int codes 1 through 18, each distinct, naming the requests the app handles, from opening forms
 * and listing departments to running SQL from parameters. Because they are const fields, the
 * numbers are compiled into every caller, so changing a value means rebuilding the callers.
 */
namespace AlvoDex.Model.Enums
{
    public static class RequestTypes
    {
        public const int openLinkListCustomerForm = 1;
        public const int selectLinkListGroupCodes = 2;
        public const int selectDepartmentList = 3;
        public const int selectDivisionList = 4;
        public const int selectCustomerListByFilter = 5;
        public const int openFormByParameter = 6;
        public const int getDefaultInformation = 7;
        public const int getCustomerInfo = 8;
        public const int getLicenceKey = 9;
        public const int getClientInfo = 10;
        public const int exitApp = 11;
        public const int integration = 12;
        public const int singleIntegration = 13;
        public const int openErpBankList = 14;
        public const int selectCurrencyList = 15;
        public const int selectErpParameterList = 16;
        public const int selectContractList = 17;
        public const int runSqlFromParameter = 18;

    }
}
