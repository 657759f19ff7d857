/*
 * Int codes 1 to 5 for ERP sync kinds, compiled into callers as constants.
 */
namespace AlvoDex.Model.Enums
{
    public static class ErpSyncTypes
    {
        public const int cash = 1;
        public const int receipt = 2;
        public const int creditCardReceipt = 3;
        public const int fastPayment = 4;
        public const int virement = 5;
    }


}
