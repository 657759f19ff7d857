/*
 * Serializable device object that carries a private key's RSA parameters.
 */
using System;
using System.Security.Cryptography;

#pragma warning disable 1591

namespace EFaturaContracts
{
	[Serializable]
	public class NPrivateKey : DeviceObject
	{
		public RSAParameters RsaParameters { get; set; }
	}
}
