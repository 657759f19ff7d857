namespace AlvoDex
{
    public static class Constants
    {
        public const string TigerRestServiceFinalVersion = "v1";
        public const string NetOpenXRestServiceFinalVersion = "v1";
    }
}
