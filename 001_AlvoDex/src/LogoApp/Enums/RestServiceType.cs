/*
 * Chooses between two REST service kinds; the values are implicit, 0 and 1 in declaration order.
 */
namespace AlvoDex.LogoApp.Enums
{
    public enum RestServiceType
    {
        LogoObjectsRestService,
        NetOpenXRestService
    }
}
