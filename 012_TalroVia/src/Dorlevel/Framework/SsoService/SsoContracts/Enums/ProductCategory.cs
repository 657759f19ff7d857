namespace Dorlevel.Framework.SsoService.SsoContracts.Enums
{
	/// <summary>
	/// Default = 0, Dorlevel3 = 1, Wings = 2, Dorlevel = 3, Logo = 4. Append new members at the end
	/// to keep the existing values.
	/// </summary>
	public enum ProductCategory
	{
		Default,
		Dorlevel3,
		Wings,
		Dorlevel,
		Logo
	}
}
