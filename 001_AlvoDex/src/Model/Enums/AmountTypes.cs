/*
 * Int constants 1 to 3 for amount kinds, usable directly wherever plain integers are stored.
 */
namespace AlvoDex.Model.Enums
{
    public static class AmountTypes
    {
        public const int defaultAmount = 1;
        public const int termAmount = 2;
        public const int invoiceAmount = 3;
    }
}
