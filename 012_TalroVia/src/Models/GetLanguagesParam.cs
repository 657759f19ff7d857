/*
 * Pairs a language code byte with the supported language list, which the constructor always takes
 * from LanguagesHelper rather than from the caller.
 */
namespace TalroVia.Models
{
    using TalroVia.Helpers;

    public class GetLanguagesParam
    {
        public byte Dorlevel_Dil { get; set; }
        public string[] LanguagesList { get; set; }

        public GetLanguagesParam(byte pDorlevel_Dil)
        {
            Dorlevel_Dil = pDorlevel_Dil;
            LanguagesList = LanguagesHelper.SupportedDorlevelLangList;
        }
    }
}
