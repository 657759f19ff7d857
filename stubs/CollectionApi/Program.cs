using System;
using System.IO;
using System.Threading;

namespace CollectionApi
{
    /// <summary>
    /// CollectionApi PORT [RECORDFILE]: serves until killed.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new CollectionApiServer(int.Parse(args[0]), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql-templates.json"), args.Length > 1 ? args[1] : null);
            server.Start();
            Console.WriteLine($"collection API stand-in on 127.0.0.1:{args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
