namespace EFaturaContracts.Native
{
    // PKCS#11 constants, with the values of the standard (pkcs11t.h), that the e-invoice code uses.

    /// <summary>Attribute types.</summary>
    public enum CKA : uint
    {
        CKA_CLASS = 0x00000000,
        CKA_LABEL = 0x00000003,
        CKA_VALUE = 0x00000011,
        CKA_CERTIFICATE_TYPE = 0x00000080,
        CKA_KEY_TYPE = 0x00000100,
        CKA_SIGN = 0x00000108,
        CKA_VERIFY = 0x0000010A,
        CKA_MODULUS = 0x00000120,
        CKA_PUBLIC_EXPONENT = 0x00000122
    }

    /// <summary>Object classes.</summary>
    public enum CKO : uint
    {
        CKO_PUBLIC_KEY = 0x00000002,
        CKO_PRIVATE_KEY = 0x00000003
    }

    /// <summary>Certificate types.</summary>
    public enum CKC : uint
    {
        CKC_X_509 = 0x00000000
    }

    /// <summary>Key types.</summary>
    public enum CKK : uint
    {
        CKK_RSA = 0x00000000
    }

    /// <summary>User types.</summary>
    public enum CKU : uint
    {
        CKU_USER = 0x00000001
    }

    /// <summary>Mechanism types.</summary>
    public enum CKM : uint
    {
        CKM_RSA_PKCS = 0x00000001
    }

    /// <summary>Return values; a value not named here keeps its number.</summary>
    public enum CKR : uint
    {
        CKR_FUNCTION_FAILED = 0x00000006,
        CKR_DEVICE_ERROR = 0x00000030,
        CKR_DEVICE_REMOVED = 0x00000032,
        CKR_OBJECT_HANDLE_INVALID = 0x00000082,
        CKR_PIN_INCORRECT = 0x000000A0,
        CKR_PIN_INVALID = 0x000000A1,
        CKR_PIN_EXPIRED = 0x000000A3,
        CKR_PIN_LOCKED = 0x000000A4,
        CKR_USER_ALREADY_LOGGED_IN = 0x00000100,
        CKR_USER_TYPE_INVALID = 0x00000103
    }
}
