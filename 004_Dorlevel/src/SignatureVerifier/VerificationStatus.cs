namespace SignatureVerifier
{
    /// <summary>
    /// Result of one check of the verification: passed, failed, or information only
    /// </summary>
    public enum VerificationStatus
    {
        Ok,
        Nok,
        Info
    }
}
