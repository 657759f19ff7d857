/*
 * Public calls: a version query and user authorization from an OAuth item.
 */
using TalroVia.Models;

namespace TalroVia.Interfaces
{
    public interface IPublicService
    {
        Task<VersionResponse> Version();

        Task<UserAuthResponse> UserAuth(OAuthItem oAuthItem);
    }
}
