/*
 * Turns the caller's rights from the remote rights service into per-module create, read, update
 * and delete flags, and reports the service version. UserAuth asks for seven program rights, names
 * each one through GetModuleName, and folds program 4 into program 3's entry, so the two are
 * returned as one Order module.
 */
using Microsoft.AspNetCore.Authorization;
using TalroVia.Helpers;
using TalroVia.Interfaces;
using TalroVia.Models;
using static TalroVia.Services.GlobalValues;
using Microsoft.Extensions.Primitives;

namespace TalroVia.Services
{
    public class PublicService :BaseService, IPublicService
    {
        public PublicService()
        { }

        public async Task<UserAuthResponse> UserAuth(OAuthItem oAuthItem)
        {
            //GetUserRightList

            int[][] tUserRightNoList =
            { new int[2]{51,1 },
                new int[2]{51,2 },
                new int[2]{51,3 },
                new int[2]{51,4 },
                new int[2]{51,5 },
                new int[2]{51,6 },
                new int[2]{51,7 }
            };

            GetUserAuth64BitServiceResponse userRightResponse =
                oAuthItem.RestServiceManager.GetUserAuths(oAuthItem.NetContextInfo.NetSessionInfoJson, tUserRightNoList);

            if (userRightResponse.IsSuccess)
            {
                // One slot short of the seven requested pairs, because program 4 gets no entry of
                // its own; if all seven programs return, six slots are filled.
                UserAuthInfo[] userAuthInfo = new UserAuthInfo[tUserRightNoList.Length - 1];

                int j = 0;

                UserAuthInfo Auth_Fatura = null;
                UserAuthInfo64BitServiceResponse Auth_Info_FATURA = null;
                UserAuthInfo64BitServiceResponse Auth_Info_SIPARIS = null;

                foreach (var item in userRightResponse.ProgramRightList)
                {
                    // Program 4 is only kept aside for merging; every other program takes the next
                    // free slot, counted by j.
                    if (item.ProgramNo != 4)
                    {
                        UserAuthInfo userAuthItem = new UserAuthInfo
                        {
                            ModuleName = GetModuleName(item.ProgramNo),
                            Create = item.Create,
                            Read = item.Read,
                            Update = item.Update,
                            Delete = item.Delete
                        };
                        userAuthInfo[j] = userAuthItem;
                        j++;

                        if (item.ProgramNo == 3)
                        {
                            Auth_Fatura = userAuthItem;
                            Auth_Info_FATURA = item;
                        }
                    }
                    else
                    {
                        Auth_Info_SIPARIS = item;
                    }
                }

                // Merging runs only when both program 3 and program 4 came back. For example,
                // program 3 with Read false and program 4 with Read true gives the Order entry
                // Read true. Auth_Fatura is the object already stored in the array, so this
                // changes the returned data.
                if (Auth_Info_FATURA.isAssigned() && Auth_Info_SIPARIS.isAssigned())
                {
                    Auth_Fatura.Create = Auth_Info_FATURA.Create || Auth_Info_SIPARIS.Create;
                    Auth_Fatura.Read = Auth_Info_FATURA.Read || Auth_Info_SIPARIS.Read;
                    Auth_Fatura.Update = Auth_Info_FATURA.Update || Auth_Info_SIPARIS.Update;
                    Auth_Fatura.Delete = Auth_Info_FATURA.Delete || Auth_Info_SIPARIS.Delete;
                }

                return new UserAuthResponse
                {
                    Result = true,
                    Data = userAuthInfo
                };
            }
            else
            {
                // A failed rights call gives null, not a response with Result false, so callers
                // must check for null.
                return null;
            }
        }

        /// <summary>
        /// Programs 3 and 4 both give Order, and any number outside 1 to 7 gives an empty string.
        /// </summary>
        string GetModuleName(int pProgramNo)
        {
            switch (pProgramNo)
            {
                case 1:
                    return "Customer";
                case 2:
                    return "Stock";
                case 3:
                    return "Order";
                case 4:
                    return "Order";
                case 5:
                    return "Report";
                case 6:
                    return "WorkFlow";
                case 7:
                    return "Dashboard";
                default:
                    return "";
            }
        }

        public async Task<VersionResponse> Version()
        {
            var versionResponse = new VersionResponse();
            versionResponse.Result = true;
            versionResponse.Data = new VersionInfo[]
                    {
                        VersionInfo.Self
                    };

            return versionResponse;
        }
    }
}
