/*
 * Static helpers for the verifier: copying a stream into a newly created file, shortening text
 * with trailing dots, checking whether strings look like Base64 or hex, making names usable as
 * file names, adding a trailing backslash to paths, closing streams quietly and writing bytes as
 * hex. The methods share no state, and each works only on its arguments. The nested Func and Proc
 * delegates give generic callback types with up to six parameters, with and without a return
 * value.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace SignatureVerifier
{
    [ComVisible(false)]
    public class Utils
    {
        public delegate X Func<X>();
        public delegate X Func<X, A>(A a);
        public delegate X Func<X, A, B>(A a, B b);
        public delegate X Func<X, A, B, C>(A a, B b, C c);
        public delegate X Func<X, A, B, C, D>(A a, B b, C c, D d);
        public delegate X Func<X, A, B, C, D, E>(A a, B b, C c, D d, E e);
        public delegate X Func<X, A, B, C, D, E, F>(A a, B b, C c, D d, E e, F f);

        public delegate void Proc();
        public delegate void Proc<A>(A a);
        public delegate void Proc<A, B>(A a, B b);
        public delegate void Proc<A, B, C>(A a, B b, C c);
        public delegate void Proc<A, B, C, D>(A a, B b, C c, D d);
        public delegate void Proc<A, B, C, D, E>(A a, B b, C c, D d, E e);
        public delegate void Proc<A, B, C, D, E, F>(A a, B b, C c, D d, E e, F f);

        public Utils()
        {
        }
        /// <summary>
        /// Creates or truncates the file at pdfPath and copies s into it in 64 KB chunks until Read
        /// returns zero or less. Both streams are closed in the finally block even if a write
        /// throws, so the caller must not use s afterwards.
        /// </summary>
        public static void CopyBytes(String pdfPath, Stream s)
        {
            var fs = new FileStream(pdfPath, FileMode.Create, FileAccess.Write);
            try
            {
            var buffer = new byte[65536];
            var bytesRead = 0;

            while (true)
            {
                bytesRead = s.Read(buffer, 0, buffer.Length);
                if (bytesRead <= 0) break;
                fs.Write(buffer, 0, bytesRead);
            }

            }
            finally
            {
            s.Close();
            fs.Close();
            fs.Dispose();
            s.Dispose();
            }
        }
        /// <summary>
        /// Does the same copy as CopyBytes with an 8 KB buffer and stops on a zero read; it also
        /// closes inStream, so the caller hands that stream over.
        /// </summary>
        public static void CopyStream(string docPath, Stream inStream)
        {
            var fs = new FileStream(docPath, FileMode.Create, FileAccess.Write);
            try
            {
            var buffer = new byte[8192]; //use buffer to reduce memory footprint
            while (true)
            {
                int bytes = inStream.Read(buffer, 0, buffer.Length);
                if (bytes == 0) break;
                fs.Write(buffer, 0, bytes);
            }
            }
            finally
            {
            inStream.Close();
            fs.Close();
            }
        }
        /// <summary>
        /// Keeps characters while the counter k0 is at most max_size minus point_size and writes a
        /// dot for each later character. It stops once k0 passes max_size, so at most max_size plus
        /// one characters come out. For example, "abcdefghij" with max_size 5 and point_size 2
        /// gives "abcd..": k0 0 to 3 keep a to d, 4 and 5 become dots, and 6 stops. A string short
        /// enough never reaches the dots and comes back unchanged.
        /// </summary>
        public static string cortaCad(string cadena, int max_size, int point_size)
        {
            var lista = new List<char>();
            var MAX_CAD_SIZE = max_size;
            var MAX_POINT_CAD = point_size;
            var k0 = 0;
            char[] charValues = cadena.ToCharArray();
            int i=0;
            foreach (char car in charValues)
            {
                if (k0 > MAX_CAD_SIZE)
                {
                    break;
                }
                if (k0 <= MAX_CAD_SIZE - MAX_POINT_CAD)
                {
                    lista.Add(charValues[i]);
                    k0++;
                }
                else
                {
                    lista.Add('.');
                    k0++;
                }
                i++;
            }

            StringBuilder sb = new StringBuilder();
            foreach (char item in lista)
            {
                sb.Append(item);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds a backslash unless the last character already is one; an empty string throws,
        /// because Substring gets a start of -1.
        /// </summary>
        public static string GetWithPathSeparator(string directory) => directory.Substring(directory.Length - 1) == @"\" ? directory : directory + @"\";

        /// <summary>
        /// Trims first, then requires a length that divides by four and only Base64 characters
        /// followed by at most three '=' signs. An empty or all-whitespace string passes.
        /// </summary>
        public static bool IsBase64String(string s)
        {
            s = s.Trim();
            return (s.Length % 4 != 0) ? false :
                System.Text.RegularExpressions.Regex.IsMatch(s, "^[a-zA-Z0-9\\+/]*={0,3}$", System.Text.RegularExpressions.RegexOptions.None);
        }

        /// <summary>
        /// Requires one or more hex digits and nothing else, apart from a final newline that \Z
        /// lets through; an empty string fails.
        /// </summary>
        public static bool IsHexString(string s)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(s, @"\A\b[0-9a-fA-F]+\b\Z");
        }

        /// <summary>
        /// Only null and the zero-length string count as empty; a string of spaces does not.
        /// </summary>
        public static bool isEmpty(string cad)
        {
            return (cad == null) ? true : cad.Equals("") ? true : false;
        }

        /// <summary>
        /// Spaces become underscores and the characters \ / : * ? " &lt; &gt; | are dropped, so "a
        /// b:c" becomes "a_bc"; all other characters pass through.
        /// </summary>
        public static string makeValidName(string name)
        {
            StringBuilder sb = new StringBuilder();
            for (var cnt = 0; cnt < name.Length; cnt++)
            {
                var c = name[cnt];
                if (c == ' ')
                {
                    sb.Append('_');
                    continue;
                }
                if (!("\\/:*?\"<>|").Contains(c.ToString()))
                {
                    sb.Append(name[cnt]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Ignores a null stream and swallows any exception from Close, so it can run in cleanup
        /// code without hiding an earlier error.
        /// </summary>
        public static void tryClose(Stream f)
        {
            if (object.ReferenceEquals(f, null))
            {
                return;
            }
            try
            {
                f.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        public static string ToHex(byte[] bytes)
        {
            var chars = new StringBuilder(bytes.Length);
            for (var i = 0; i < bytes.Length; i++)
            {
                chars.Append(bytes[i].ToString("X2"));
            }
            return chars.ToString();
        }
    }
}
