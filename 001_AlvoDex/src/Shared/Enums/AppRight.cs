/*
 * App permissions numbered from 1, each with display text in a Description attribute from
 * System.ComponentModel.
 */
using System.ComponentModel;

namespace AlvoDex.Shared.Enums
{
    public enum AppRight
    {
        [Description("Gönderilecek satın alma faturalarını görüntüle")]
        ViewNotPostedPurchaseInvoices = 1,
        [Description("IBAN Doğrula")]
        VerifyIban = 2
    }
}
