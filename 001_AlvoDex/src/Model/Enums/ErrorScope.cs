/*
 * Classifies the scope of an error, with None at 0 as the default value.
 */
namespace AlvoDex.Model.Enums
{
    public enum ErrorScope
    {
        None = 0,
        Idm = 1,
        Validation = 2,
        License = 3,
        Tenant = 4,
        Other = 5
    }
}
