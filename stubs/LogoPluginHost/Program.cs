using System;
using System.IO;

namespace LogoHost
{
    /// <summary>
    /// LogoPluginHost PLUGIN.dll PROGID HOSTDATA.json: loads the plug-in, then sends it each line of
    /// standard input as a request and prints the plug-in's answer on a line of its own.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new PluginHost(args[2]);
            host.Load(Path.GetFullPath(args[0]), args[1]);
            string request;
            while ((request = Console.In.ReadLine()) != null)
                Console.WriteLine(host.ExecuteAction(request));
        }
    }
}
