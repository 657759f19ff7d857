/*
 * Holds a provider's path, name and password, with a display text.
 */
using System;

namespace Gui
{
    public class ProviderDll
    {
        public string Path { get; set; }

        public string ProviderName { get; set; }

        /// <summary>
        /// Built on each read: name "A" and path "b" give "A-b".
        /// </summary>
        public string DisplayValue { get { return $"{ProviderName}-{Path}"; } }

        public String Password { get; set; }
    }
}
