/*
 * Serializable device object that carries a public key's RSA parameters.
 */
using System;
using System.Security.Cryptography;

#pragma warning disable 1591

namespace EFaturaContracts
{
	[Serializable]
	public class NPublicKey : DeviceObject
	{
		public RSAParameters RsaParameters { get; set; }
	}
}
