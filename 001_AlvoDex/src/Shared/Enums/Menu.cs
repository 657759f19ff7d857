/*
 * Menu entries numbered 0 to 9 in declaration order, with explicit values.
 */
namespace AlvoDex.Shared.Enums
{
    public enum Menu
    {
        jalriLioBanking = 0,
        Dashboard = 1,
        Statement = 2,
        Eft = 3,
        EftF9 = 4,
        OAuth = 5,
        Outbox = 6,
        AccountMatching = 7,
        StatementFilter = 8,
        ViewReceipt = 9
    }
}
