/*
 * Resolves type names read from JSON by asking every JsonNSBindingDef for a replacement type, and
 * falls back to Json.NET's default lookup when none of them gives one.
 */
using Dorlevel.Framework.Utils.Extensions;
using Dorlevel.Framework.Utils.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Linq;
using System.Runtime.InteropServices;


namespace Dorlevel.Framework.Utils.Serialization.Binders
{
	[ComVisible(false)]
	public class JsonNSBinder : DefaultSerializationBinder
	{
		private readonly JsonNSBindingDef[] fBindings;

		public JsonNSBinder(params JsonNSBindingDef[] bindings)
		{
			fBindings = bindings;
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			var types = fBindings.Select(b =>
			{
				return b.GetNewType(assemblyName, typeName);
			})
			.ToList();
			types.RemoveAll(t => t.NotAssigned());

			// When several bindings return a type, the last one in constructor order wins; for
			// example, if bindings A and B both map a name, B's type is used.
			return types.IsEmpty() ?
				base.BindToType(assemblyName, typeName)
				: types.LastOrDefault();
		}
	}
}
