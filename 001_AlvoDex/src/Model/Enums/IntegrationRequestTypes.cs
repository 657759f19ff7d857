/*
 * Int codes for integration request kinds; credit card, valued 1, is the only one.
 */
namespace AlvoDex.Model.Enums
{
    public static class IntegrationRequestTypes
    {
        public const int creditCard = 1;
    }
}
