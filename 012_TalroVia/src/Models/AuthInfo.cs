/*
 * Carries a user's login and identity-service values, the chosen Company, which JSON leaves out,
 * and a language code, and looks up translated texts from a language dictionary loaded on first
 * use.
 */
using TalroVia.Helpers;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace TalroVia.Models
{
	public class AuthInfo
	{
		public string UserName { get; set; }
		public string Password { get; set; }
		public string IdmUserName { get; set; }
		public string IdmUserId { get; set; }
		public string IdmToken { get; set; }
		[JsonIgnore]
		public Company Company { get; set; }
		public string Lang { get; set; }

		public AuthInfo()
		{
			IdmUserName = "";
			IdmUserId = "";
			IdmToken = "";
		}

		public string Key
		{
			// A null IdmUserId gives an empty key rather than null.
			get => IdmUserId?.ToLowerInvariant() ?? "";
		}

		bool _IsDefaultLangDic;

		JsonNode _LangDic;

		public string GetLang(int pLangId, TemelsetModule pDorlevelModule = TemelsetModule.nmDorlevel)
		{
			if (_LangDic.isNotAssigned())
			{
				if (Lang.isAssigned())
				{
					_LangDic = LanguagesHelper.GetLangDic(Lang);
				}
				else
				{
					_IsDefaultLangDic = true;
					_LangDic = LanguagesHelper.GetLangDic("ENUS");
				}
			}
			else if (_IsDefaultLangDic == true)
			{
				// The English fallback is retried only once: if Lang was unset on the first call
				// but set by the second, the second call loads it; after that the ENUS dictionary
				// stays.
				_IsDefaultLangDic = false;
				if (Lang.isAssigned())
				{
					_LangDic = LanguagesHelper.GetLangDic(Lang);
				}
			}
			return LanguagesHelper.GetLang(_LangDic, pLangId, pDorlevelModule);
		}
	}
}
