/*
 * Holds one JSON text pack per language code and resolves numeric text ids, optionally scoped by a
 * module, to strings. PrepareAndLoadLanguages fetches a pack for each code in SupportedLanguages
 * from a local helper service over HTTP and rebuilds the shared dictionary. GetLangDic reads that
 * dictionary and triggers a full reload on a miss, and the GetLang overloads look ids up inside a
 * pack. AllLanguagesDic stays null until the first load, so PrepareAndLoadLanguages has to run
 * before GetLangDic, which dereferences it directly.
 */
using NetOpenX.Rest.Core.Helper;
using TalroVia.Models;
using System.Text;
using System.Text.Json.Nodes;

namespace TalroVia.Helpers
{
    public static class LanguagesHelper
    {
        /// <summary>
        /// Maps a language code such as "TRTR" to its parsed pack. Each load replaces it with a new
        /// dictionary instead of updating the existing one.
        /// </summary>
        private static Dictionary<string, JsonNode> AllLanguagesDic;

        /// <summary>
        /// Builds the same key GetLang looks up. For example, PrepLang(1878, nmDorlevel) gives
        /// "1878#" followed by the enum's integer value.
        /// </summary>
        private static string PrepLang(int pLangId, TemelsetModule pDorlevelModule)
        {
            return $"{pLangId}#{(int)pDorlevelModule}";
        }

        public static void PrepareAndLoadLanguages()
        {
            NetOpenX.Rest.Core.Helper.LogMe.Add($"Preparing languages", NetOpenX.Rest.Core.Helper.LogType.Debug);
            AllLanguagesDic = new Dictionary<string, JsonNode>();
            // Dictionary.Add throws on a repeated key, so each code may appear only once in
            // SupportedLanguages. A pack that comes back null is still stored, so its code counts
            // as loaded and lookups in it return "".
            foreach (var languageCode in SupportedLanguages)
            {
                JsonNode langPack = GetLangPackFromService(languageCode);
                AllLanguagesDic.Add(languageCode, langPack);
            }
            NetOpenX.Rest.Core.Helper.LogMe.Add($"Prepared languages", NetOpenX.Rest.Core.Helper.LogType.Debug);
        }

        public static JsonNode GetLangDic(string pLangCode)
        {
            // On a miss, every supported language is fetched again, which means one service call
            // per code, and then the lookup is retried. A code outside SupportedLanguages, such as
            // "DEDE", still throws after that reload.
            if (AllLanguagesDic.ContainsKey(pLangCode).isFALSE())
            {
                LogMe.Add($"Language[{pLangCode}] datas not found!", LogType.Info);
                PrepareAndLoadLanguages();
                if (AllLanguagesDic.ContainsKey(pLangCode))
                {
                    return AllLanguagesDic[pLangCode];
                }
                else
                {
                    throw new Exception($"Language[{pLangCode}] datas not found!");
                }
            }
            else
                return AllLanguagesDic[pLangCode];
        }

        /// <summary>
        /// Resolves the pack first, so an unknown language code throws instead of quietly returning
        /// "".
        /// </summary>
        public static string GetLang(string pLang, int pLangId, TemelsetModule pDorlevelModule = TemelsetModule.nmDorlevel)
        {
            JsonNode langPack = GetLangDic(pLang);
            return GetLang(langPack, pLangId, pDorlevelModule);
        }

        /// <summary>
        /// Tries the "id#module" key first. Only for nmDorlevel does it fall back to the bare id.
        /// For example, 7445 tries "7445#n" and then "7445". Returns "" when neither key exists.
        /// </summary>
        public static string GetLang(this JsonNode pLangDic, int pLangId, TemelsetModule pDorlevelModule = TemelsetModule.nmDorlevel)
        {
            // A pack stored as null after a failed service call ends up here.
            if (pLangDic == null)
                return "";
            var keyStr = $"{pLangId}#{(int)pDorlevelModule}";
            // The string indexer of a JSON object yields null for a missing key, which sends
            // control to the fallback.
            if (pLangDic[keyStr].isAssigned())
                return pLangDic[keyStr].ToString();
            else
            {
                // The bare-id fallback applies only to the default module. For example, id 31 with
                // nmFatura tries only "31#" plus that enum's integer value.
                if (pDorlevelModule == TemelsetModule.nmDorlevel)
                {
                    keyStr = $"{pLangId}";
                    if (pLangDic[keyStr].isAssigned())
                        return pLangDic[keyStr].ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Fetches one pack for pLangCode. The request carries the byte from GetDorlevelDil, and
        /// DataJson from the deserialized response is parsed into the pack. Nothing here catches
        /// exceptions, so a network or deserialization error propagates and aborts the whole
        /// PrepareAndLoadLanguages loop. KillServer in the finally block runs after success, after
        /// a failure response and after an exception alike.
        /// </summary>
        private static JsonNode GetLangPackFromService(string pLangCode)
        {
            LogMe.Add($"Preparing language[{pLangCode}]", LogType.Debug);
            JsonNode langPack = null;
            Dorlevel64BitServiceHelper dorlevel64BitService = new Dorlevel64BitServiceHelper();
            try
            {
                LogMe.Add($"DorlevelRestService64.exe service started on {dorlevel64BitService.GetServiceAddress()} successfully", LogType.Debug);
                // The using declarations dispose the client and handler when the method returns.
                using var handler = new HttpClientHandler();
                using var client = new HttpClient(handler);
                // The service address and "GetLanguages" are joined with no separator, so the
                // address must already end with one for the endpoint to be correct.
                client.BaseAddress = new Uri($"{dorlevel64BitService.GetServiceAddress()}GetLanguages");
                client.DefaultRequestHeaders.Add("Accept-Encoding", $"gzip, deflate");
                client.DefaultRequestHeaders.Add("Trustedkey", LogoCrypt.GenerateKey("DORLEVEL"));

                GetLanguagesParam param = new GetLanguagesParam(GetDorlevelDil(pLangCode));
                // .Result blocks the calling thread until the POST completes. The HTTP status is
                // not checked, so whatever body arrives is deserialized and its IsSuccess flag
                // decides the outcome.
                using var result = client.PostAsync(client.BaseAddress, new StringContent(NtMblJSonSerializer<GetLanguagesParam>.Serialize(param), Encoding.UTF8, "application/json")).Result;
                string x64BitServiceJson = result.Content.ReadAsStringAsync().Result;
                Base64BitServiceResponse response = NtMblJSonSerializer<Base64BitServiceResponse>.DeSerialize(x64BitServiceJson);
                // On failure only the error description is logged, and langPack stays null for the
                // caller to store.
                if (response.IsSuccess)
                {
                    LogMe.Add($"Getting language [{pLangCode}] data from DorlevelRestService64.exe service successful", LogType.Debug);
                    langPack = JsonNode.Parse(response.DataJson);
                }
                else
                {
                    LogMe.Add($"Getting language [{pLangCode}] data from DorlevelRestService64 service failed: {response.ErrorDescription}", LogType.Debug);
                }
                return langPack;
            }
            finally
            {
                dorlevel64BitService.KillServer();
                LogMe.Add($"Prepared language[{pLangCode}]", LogType.Debug);
            }
        }

        /// <summary>
        /// Translates the four-letter code into the byte sent in the service request. An
        /// unrecognised code falls to the default branch and gets the same value as "TRTR", so it
        /// loads that pack without raising an error.
        /// </summary>
        private static byte GetDorlevelDil(string pLangCode)
        {
            switch (pLangCode)
            {
                case "TRTR":
                    return 0;
                case "ENUS":
                    return 1;
                case "FAIR":
                    return 2;
                case "RURU":
                    return 3;
                case "AZAZ":
                    return 4;
                case "AREG":
                    return 5;
                case "DEDE":
                    return 6;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reads a pack from a file under the process's working directory instead of the service.
        /// The path uses backslash separators. Any failure, such as a missing file or invalid JSON,
        /// is logged and returns null.
        /// </summary>
        private static JsonNode GetLangPack(string pLangCode)
        {
            string langFileName = $@".\Resources\Languages\{pLangCode}.json";
            try
            {
                using (StreamReader r = File.OpenText(langFileName))
                {
                    string jsonText = r.ReadToEnd();
                    return JsonNode.Parse(jsonText);
                }
            }
            catch (Exception ex)
            {
                NetOpenX.Rest.Core.Helper.LogMe.Add(ex);
                return null;
            }
        }

        /// <summary>
        /// Each code here costs one service round trip at load time and must also have a case in
        /// GetDorlevelDil.
        /// </summary>
        public static readonly string[] SupportedLanguages = new string[] { "TRTR", "ENUS" };
        /// <summary>
        /// Keys in the "id#module" form that GetLang tries first, each built by PrepLang. The same
        /// id can appear under different modules and still give distinct keys; for example, 326
        /// appears under both nmCari and nmKasa, and 1588 under both nmFatura and nmStok.
        /// </summary>
        public static readonly string[] SupportedDorlevelLangList = new string[] {
PrepLang(1878,TemelsetModule.nmDorlevel),
PrepLang(1879,TemelsetModule.nmDorlevel),
PrepLang(1377,TemelsetModule.nmDorlevel),
PrepLang(5086,TemelsetModule.nmDorlevel),
PrepLang(5670,TemelsetModule.nmDorlevel),
PrepLang(6953,TemelsetModule.nmDorlevel),
PrepLang(6954,TemelsetModule.nmDorlevel),
PrepLang(7445,TemelsetModule.nmDorlevel),
PrepLang(7446,TemelsetModule.nmDorlevel),
PrepLang(7447,TemelsetModule.nmDorlevel),
PrepLang(7448,TemelsetModule.nmDorlevel),
PrepLang(7449,TemelsetModule.nmDorlevel),
PrepLang(7450,TemelsetModule.nmDorlevel),
PrepLang(7484,TemelsetModule.nmDorlevel),
PrepLang(7496,TemelsetModule.nmDorlevel),
PrepLang(7497,TemelsetModule.nmDorlevel),
PrepLang(7503,TemelsetModule.nmDorlevel),
PrepLang(7504,TemelsetModule.nmDorlevel),
PrepLang(7505,TemelsetModule.nmDorlevel),
PrepLang(7506,TemelsetModule.nmDorlevel),
PrepLang(7514,TemelsetModule.nmDorlevel),
PrepLang(7515,TemelsetModule.nmDorlevel),
PrepLang(7516,TemelsetModule.nmDorlevel),
PrepLang(31,TemelsetModule.nmFatura),
PrepLang(33,TemelsetModule.nmFatura),
PrepLang(109,TemelsetModule.nmFatura),
PrepLang(111,TemelsetModule.nmFatura),
PrepLang(500,TemelsetModule.nmFatura),
PrepLang(503,TemelsetModule.nmFatura),
PrepLang(508,TemelsetModule.nmFatura),
PrepLang(513,TemelsetModule.nmFatura),
PrepLang(525,TemelsetModule.nmFatura),
PrepLang(530,TemelsetModule.nmFatura),
PrepLang(544,TemelsetModule.nmFatura),
PrepLang(545,TemelsetModule.nmFatura),
PrepLang(683,TemelsetModule.nmFatura),
PrepLang(824,TemelsetModule.nmFatura),
PrepLang(923,TemelsetModule.nmFatura),
PrepLang(933,TemelsetModule.nmFatura),
PrepLang(943,TemelsetModule.nmFatura),
PrepLang(992,TemelsetModule.nmFatura),
PrepLang(993,TemelsetModule.nmFatura),
PrepLang(1111,TemelsetModule.nmFatura),
PrepLang(1122,TemelsetModule.nmFatura),
PrepLang(1363,TemelsetModule.nmFatura),
PrepLang(1587,TemelsetModule.nmFatura),
PrepLang(1588,TemelsetModule.nmFatura),
PrepLang(1614,TemelsetModule.nmFatura),
PrepLang(1622,TemelsetModule.nmFatura),
PrepLang(1650,TemelsetModule.nmFatura),
PrepLang(1654,TemelsetModule.nmFatura),
PrepLang(1883,TemelsetModule.nmFatura),
PrepLang(1884,TemelsetModule.nmFatura),
PrepLang(1885,TemelsetModule.nmFatura),
PrepLang(1886,TemelsetModule.nmFatura),
PrepLang(1887,TemelsetModule.nmFatura),
PrepLang(1888,TemelsetModule.nmFatura),
PrepLang(1986,TemelsetModule.nmFatura),
PrepLang(2028,TemelsetModule.nmFatura),
PrepLang(2029,TemelsetModule.nmFatura),
PrepLang(2055,TemelsetModule.nmFatura),
PrepLang(2333,TemelsetModule.nmFatura),
PrepLang(2379,TemelsetModule.nmFatura),
PrepLang(2589,TemelsetModule.nmFatura),
PrepLang(2682,TemelsetModule.nmFatura),
PrepLang(2701,TemelsetModule.nmFatura),
PrepLang(3139,TemelsetModule.nmFatura),
PrepLang(3140,TemelsetModule.nmFatura),
PrepLang(3560,TemelsetModule.nmFatura),
PrepLang(3582,TemelsetModule.nmFatura),
PrepLang(3583,TemelsetModule.nmFatura),
PrepLang(3584,TemelsetModule.nmFatura),
PrepLang(3585,TemelsetModule.nmFatura),
PrepLang(3586,TemelsetModule.nmFatura),
PrepLang(3587,TemelsetModule.nmFatura),
PrepLang(3588,TemelsetModule.nmFatura),
PrepLang(3589,TemelsetModule.nmFatura),
PrepLang(3590,TemelsetModule.nmFatura),
PrepLang(3649,TemelsetModule.nmFatura),
PrepLang(5275,TemelsetModule.nmFatura),
PrepLang(8,TemelsetModule.nmBanka),
PrepLang(120,TemelsetModule.nmBanka),
PrepLang(152,TemelsetModule.nmBanka),
PrepLang(231,TemelsetModule.nmBanka),
PrepLang(232,TemelsetModule.nmBanka),
PrepLang(233,TemelsetModule.nmBanka),
PrepLang(234,TemelsetModule.nmBanka),
PrepLang(235,TemelsetModule.nmBanka),
PrepLang(236,TemelsetModule.nmBanka),
PrepLang(237,TemelsetModule.nmBanka),
PrepLang(238,TemelsetModule.nmBanka),
PrepLang(239,TemelsetModule.nmBanka),
PrepLang(240,TemelsetModule.nmBanka),
PrepLang(241,TemelsetModule.nmBanka),
PrepLang(242,TemelsetModule.nmBanka),
PrepLang(243,TemelsetModule.nmBanka),
PrepLang(244,TemelsetModule.nmBanka),
PrepLang(386,TemelsetModule.nmBanka),
PrepLang(2015,TemelsetModule.nmBanka),
PrepLang(2030,TemelsetModule.nmBanka),
PrepLang(2145,TemelsetModule.nmBanka),
PrepLang(2156,TemelsetModule.nmBanka),
PrepLang(2157,TemelsetModule.nmBanka),
PrepLang(2330,TemelsetModule.nmBanka),
PrepLang(2331,TemelsetModule.nmBanka),
PrepLang(2549,TemelsetModule.nmBanka),
PrepLang(2822,TemelsetModule.nmBanka),
PrepLang(2822,TemelsetModule.nmBanka),
PrepLang(2937,TemelsetModule.nmBanka),
PrepLang(19,TemelsetModule.nmStok),
PrepLang(506,TemelsetModule.nmStok),
PrepLang(558,TemelsetModule.nmStok),
PrepLang(588,TemelsetModule.nmStok),
PrepLang(589,TemelsetModule.nmStok),
PrepLang(590,TemelsetModule.nmStok),
PrepLang(591,TemelsetModule.nmStok),
PrepLang(592,TemelsetModule.nmStok),
PrepLang(593,TemelsetModule.nmStok),
PrepLang(597,TemelsetModule.nmStok),
PrepLang(603,TemelsetModule.nmStok),
PrepLang(604,TemelsetModule.nmStok),
PrepLang(721,TemelsetModule.nmStok),
PrepLang(722,TemelsetModule.nmStok),
PrepLang(723,TemelsetModule.nmStok),
PrepLang(724,TemelsetModule.nmStok),
PrepLang(725,TemelsetModule.nmStok),
PrepLang(726,TemelsetModule.nmStok),
PrepLang(727,TemelsetModule.nmStok),
PrepLang(728,TemelsetModule.nmStok),
PrepLang(729,TemelsetModule.nmStok),
PrepLang(730,TemelsetModule.nmStok),
PrepLang(731,TemelsetModule.nmStok),
PrepLang(732,TemelsetModule.nmStok),
PrepLang(913,TemelsetModule.nmStok),
PrepLang(1065,TemelsetModule.nmStok),
PrepLang(1154,TemelsetModule.nmStok),
PrepLang(1588,TemelsetModule.nmStok),
PrepLang(2307,TemelsetModule.nmStok),
PrepLang(105,TemelsetModule.nmCari),
PrepLang(305,TemelsetModule.nmCari),
PrepLang(307,TemelsetModule.nmCari),
PrepLang(320,TemelsetModule.nmCari),
PrepLang(325,TemelsetModule.nmCari),
PrepLang(326,TemelsetModule.nmCari),
PrepLang(327,TemelsetModule.nmCari),
PrepLang(362,TemelsetModule.nmCari),
PrepLang(363,TemelsetModule.nmCari),
PrepLang(364,TemelsetModule.nmCari),
PrepLang(365,TemelsetModule.nmCari),
PrepLang(366,TemelsetModule.nmCari),
PrepLang(367,TemelsetModule.nmCari),
PrepLang(368,TemelsetModule.nmCari),
PrepLang(371,TemelsetModule.nmCari),
PrepLang(372,TemelsetModule.nmCari),
PrepLang(381,TemelsetModule.nmCari),
PrepLang(396,TemelsetModule.nmCari),
PrepLang(487,TemelsetModule.nmCari),
PrepLang(488,TemelsetModule.nmCari),
PrepLang(489,TemelsetModule.nmCari),
PrepLang(490,TemelsetModule.nmCari),
PrepLang(491,TemelsetModule.nmCari),
PrepLang(492,TemelsetModule.nmCari),
PrepLang(493,TemelsetModule.nmCari),
PrepLang(494,TemelsetModule.nmCari),
PrepLang(495,TemelsetModule.nmCari),
PrepLang(496,TemelsetModule.nmCari),
PrepLang(497,TemelsetModule.nmCari),
PrepLang(498,TemelsetModule.nmCari),
PrepLang(657,TemelsetModule.nmCari),
PrepLang(1051,TemelsetModule.nmCari),
PrepLang(1052,TemelsetModule.nmCari),
PrepLang(1438,TemelsetModule.nmCari),
PrepLang(1439,TemelsetModule.nmCari),
PrepLang(1562,TemelsetModule.nmCari),
PrepLang(1781,TemelsetModule.nmCari),
PrepLang(1946,TemelsetModule.nmCari),
PrepLang(2138,TemelsetModule.nmCari),
PrepLang(2203,TemelsetModule.nmCari),
PrepLang(2240,TemelsetModule.nmCari),
PrepLang(2352,TemelsetModule.nmCari),
PrepLang(2606,TemelsetModule.nmCari),
PrepLang(2895,TemelsetModule.nmCari),
PrepLang(1027,TemelsetModule.nmUretim),
PrepLang(2327,TemelsetModule.nmYardimci),
PrepLang(1319,TemelsetModule.nmMaliyetM),
PrepLang(1752,TemelsetModule.nmMaliyetM),
PrepLang(6499,TemelsetModule.nmRapor),
PrepLang(6500,TemelsetModule.nmRapor),
PrepLang(326,TemelsetModule.nmKasa),
PrepLang(327,TemelsetModule.nmKasa),
PrepLang(610,TemelsetModule.nmBSen),
        };
    }
}
