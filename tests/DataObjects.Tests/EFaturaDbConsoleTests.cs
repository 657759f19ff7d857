using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using EFaturaDbConsole;
using Xunit;

// Run captures Console.Out, which the whole process shares.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataObjects.Tests
{
    public class EFaturaDbConsoleTests
    {
        // Runs the console's Main as `EFaturaDbConsole.exe args...` would, and returns what it printed.
        internal static string Run(params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
            Console.SetOut(output);
            try
            {
                typeof(DbProvider).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString().Trim();
        }

        internal static object Decode(string base64) =>
            new BinaryFormatter().Deserialize(new MemoryStream(Convert.FromBase64String(base64)));

        [Theory]
        [InlineData()]
        [InlineData("unknownVerb", "x")]
        [InlineData("getSirketler30")]
        [InlineData("getTblIsletmeler", "Data Source=x")]
        [InlineData("testConnection", "a", "b")]
        [InlineData("getSignatureSettingsByComputer", "Data Source=x", "")]
        [InlineData("saveEImzaReg", "Data Source=x")]
        public void WrongArguments_AreRefused(params string[] args)
        {
            Assert.Equal("Wrong type of arguments", Run(args));
        }
    }
}
