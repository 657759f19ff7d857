using EFaturaContracts.Result;
using Xunit;
using static EFaturaConsole.Tests.ConsoleProcess;

namespace EFaturaConsole.Tests
{
    /// <summary>
    /// The SSO questions against the SSO stand-in that ./test.sh starts (its address is in Mono's
    /// registry, Software\Dorlevel\9.0 Sso). As a licence server it refuses every module.
    /// </summary>
    public class SsoVerbsTests
    {
        [Fact]
        public void SsoVerbs_AnswerFromTheSsoServiceWhichRefusesEveryModule()
        {
            // sso-data.json sets no proxy: the console prints an empty address.
            Assert.Equal("", Run("getProxy"));
            Assert.Equal("0", Text(Run("hasModule", "89")));
            var detail = (BaseResult)Decode(Run("checkModuleDetail", "89", "1234567890"));
            Assert.Equal(ResultCodes.Error, detail.ResultCode);
            Assert.Equal("Module 89 is not licensed.", detail.ResultMessage);
        }
    }
}
