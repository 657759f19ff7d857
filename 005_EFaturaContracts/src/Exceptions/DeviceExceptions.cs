using System;
using System.Runtime.InteropServices;

namespace EFaturaContracts.Exceptions
{
    /// <summary>
    /// The PKCS#11 library file is not there.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class ProviderDllNotFoundException : Exception
    {
    }

    /// <summary>
    /// The PKCS#11 library could not be loaded or initialized.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class InvalidProviderDllException : Exception
    {
        public InvalidProviderDllException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }

    /// <summary>
    /// No slot with a token answers under the requested slot id.
    /// </summary>
    [Serializable]
    [ComVisible(false)]
    public class DeviceNotFoundException : Exception
    {
    }

    [Serializable]
    [ComVisible(false)]
    public class InvalidPasswordException : Exception
    {
    }
}
