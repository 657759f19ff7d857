namespace EFatura.Enums
{
    // The party that hands a received envelope in; its value is the io type the envelope is stored with (2: received).
    public static class ManagerType
    {
        public const byte IntegratorB2B = 2;
    }
}
