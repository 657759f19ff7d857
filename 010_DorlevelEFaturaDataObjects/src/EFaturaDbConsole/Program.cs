/*
 * Command-line entry point that runs one database action per call and writes its result to
 * standard output. The first argument names the action, the second is the connection string, and
 * some actions take a third value. A wrong argument count, an empty value or an unknown action
 * prints the same "Wrong type of arguments" message. Results are serialized with BinaryFormatter
 * and printed as one Base64 line. saveEImzaReg reads its record the same way from a Base64
 * argument, so the calling process must use matching types to encode and decode.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace EFaturaDbConsole
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Wrong type of arguments");
                return;
            }
            string action = args[0];
            switch (action)
            {
                case "getSirketler30":
                    // Exactly two arguments are required, the action and the connection string;
                    // extra arguments are rejected, not ignored.
                    if (args.Length != 2 || string.IsNullOrEmpty(args[1]))
                    {
                        Console.WriteLine("Wrong type of arguments");
                        return;
                    }
                    Console.WriteLine(Convert.ToBase64String(ObjectToByteArray(DbProvider.GetSirketler30(args[1]))));
                    break;
                case "getTblIsletmeler":
                    if (args.Length != 3 || string.IsNullOrEmpty(args[1]) || string.IsNullOrEmpty(args[2]))
                    {
                        Console.WriteLine("Wrong type of arguments");
                        return;
                    }
                    Console.WriteLine(Convert.ToBase64String(ObjectToByteArray(DbProvider.GetTblIsletmeler(args[1], args[2]))));
                    break;
                case "testConnection":
                    if (args.Length != 2 || string.IsNullOrEmpty(args[1]))
                    {
                        Console.WriteLine("Wrong type of arguments");
                        return;
                    }
                    // The boolean result is boxed and serialized like the lists, so even true or
                    // false arrives as a Base64 BinaryFormatter payload rather than as text.
                    Console.WriteLine(Convert.ToBase64String(ObjectToByteArray(DbProvider.TestConnection(args[1]))));
                    break;
                case "getSignatureSettingsByComputer":
                    if (args.Length != 3 || string.IsNullOrEmpty(args[1]) || string.IsNullOrEmpty(args[2]))
                    {
                        Console.WriteLine("Wrong type of arguments");
                        return;
                    }
                    Console.WriteLine(Convert.ToBase64String(ObjectToByteArray(DbProvider.GetSignatureSettingsByComputer(args[1], args[2]))));
                    break;
                case "saveEImzaReg":
                    if (args.Length != 3 || string.IsNullOrEmpty(args[1]) || string.IsNullOrEmpty(args[2]))
                    {
                        Console.WriteLine("Wrong type of arguments");
                        return;
                    }
                    // The third argument is a Base64 BinaryFormatter payload. If it deserializes
                    // to some other type, the as cast gives null, and that null is passed on to
                    // SaveEImzaReg.
                    var eImzaReg = ByteArrayToObject(Convert.FromBase64String(args[2])) as Dorlevel.EFatura.DataObjects.Entity.TBLEIMZAREG;
                    Console.WriteLine(Convert.ToBase64String(ObjectToByteArray(
                        DbProvider.SaveEImzaReg(args[1], eImzaReg)
                        )));
                    break;
                default:
                    Console.WriteLine("Wrong type of arguments");
                    break;
            }
        }

        /// <summary>
        /// Repeats the provider test used in DbProvider: it returns true when the connection string
        /// has an Initial Catalog key, matched case-insensitively.
        /// </summary>
        public static bool IsSqlServer(string connstr)
        {
            DbConnectionStringBuilder connectionStringBuilder = new DbConnectionStringBuilder() { ConnectionString = connstr };
            return connectionStringBuilder.ContainsKey("initial catalog");
        }

        // Convert an object to a byte array
        public static byte[] ObjectToByteArray(Object obj)
        {
            // A null input yields a null array rather than an empty one.
            if (obj == null)
                return null;
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }

        // Convert a byte array to an Object
        public static Object ByteArrayToObject(byte[] buffer)
        {
            BinaryFormatter binformatter = new BinaryFormatter();

            MemoryStream mem = new MemoryStream(buffer);

            // Deserialize reads one object graph from the start of the buffer, and the caller
            // casts the result to the type it expects.
            var obj = binformatter.Deserialize(mem);
            mem.Close();
            return obj;
        }
    }
}
