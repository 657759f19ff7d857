namespace TalroVia.Services
{
    public static class GlobalValues
    {
        /// <summary>
        /// Module names as the user's rights name them (UserAuthInfo.ModuleName), so a report's
        /// Type tells which right it falls under.
        /// </summary>
        public static class ModuleNames
        {
            public const string Customer = "Customer";
            public const string Stock = "Stock";
            public const string Order = "Order";
        }
    }
}
