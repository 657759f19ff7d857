/*
 * Request and response for asking the 64-bit service about a user's program rights: the request
 * sends the session JSON with module and program number pairs, and the response returns the rights
 * in ProgramRightList.
 */
namespace TalroVia.Models
{
    public class GetUserAuth64BitServiceRequest
    {
        public string NetSessionInfoJson { get; set; }
        public int[][] ModuleProgramNoPairs { get; set; }

        public GetUserAuth64BitServiceRequest(string pNetSessionInfoJson, int[][] pModuleProgramNoPairs)
        {
            NetSessionInfoJson = pNetSessionInfoJson;
            ModuleProgramNoPairs = pModuleProgramNoPairs;
        }
    }

    public class GetUserAuth64BitServiceResponse : Base64BitServiceResponse
    {
        public UserAuthInfo64BitServiceResponse[] ProgramRightList { get; set; }
    }
}
