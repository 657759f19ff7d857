/*
 * Provides interchangeable INSerialization strategies that turn objects into strings and back:
 * binary formatter, BSON, data contract XML and three JSON variants. Each strategy is a singleton
 * of its own class, and callers reach it through the NSerializer properties. BSON reuses one
 * serializer cached per strategy, each JSON strategy keeps its own settings object, and the binary
 * and data contract strategies build a new serializer on each call. The binary, BSON and
 * type-named JSON strategies resolve payload type names through NAllowedTypesBinder by default,
 * which throws for types outside the allowed set. The obsolete classes at the end keep older
 * stream, XML and field-list JSON entry points.
 */
using Dorlevel.Framework.Types;
using Dorlevel.Framework.Utils.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using System.Web.UI;

namespace Dorlevel.Framework.Utils.Serialization
{
	#region NSerializationBase
	/// <summary>
	/// Root of every strategy; instanceType is the concrete strategy class itself, and the four
	/// Serialize/Deserialize forms are left abstract.
	/// </summary>
	internal abstract class NSerializationBase<instanceType> : NSingleton<instanceType>, INSerialization
		 where instanceType : INSerialization, new()
	{
		public abstract string Serialize<TObjectType>(TObjectType objToSerialize);

		public abstract string Serialize(object objToSerialize);

		public abstract ReturnType Deserialize<ReturnType>(string streamedObj);

		public abstract object Deserialize(string streamedObj);

		/// <summary>
		/// Only the JSON strategies override this; on the binary, BSON and data contract
		/// strategies, both reading and setting it throw NotSupportedException.
		/// </summary>
		public virtual SerializationBinder DefaultBinder
		{
			get	{ throw new NotSupportedException();	}
			set	{ throw new NotSupportedException();	}
		}
	}
	internal abstract class NSerializationBase<instanceType, serializerType> : NSerializationBase<instanceType>
		 where instanceType : INSerialization, new()
	{
		/// <summary>
		/// Because the field is static in a generic class, one dictionary exists per closed
		/// instanceType/serializerType pair, and it is keyed by the strategy's type name.
		/// </summary>
		static ConcurrentDictionary<string, serializerType> serDict = new ConcurrentDictionary<string, serializerType>();

		protected abstract serializerType CreateSerializer();

		string ItemKey()
		{
			return $"NSerialization_{typeof(instanceType).Name}";
		}

		/// <summary>
		/// Returns the cached serializer and builds one with CreateSerializer on a miss; TryAdd
		/// keeps an entry that another thread stored first, and the serializer just built is
		/// returned either way.
		/// </summary>
		protected serializerType GetSerializer()
		{
			serializerType ser = default(serializerType);
			var serKey = ItemKey();
			
			var foundInDict = serDict.TryGetValue(serKey, out ser);
			
			if (!foundInDict)
			{
				ser = this.CreateSerializer();
				serDict.TryAdd(serKey, ser);
			}

			return ser;
		}
	}
    #endregion

	#region NAllowedTypesBinder
	/// <summary>
	/// Resolves only the types the suite writes: those of Dorlevel, of the assemblies shipped with it and of the programs
	/// built on it, enums, plain framework values, and arrays, lists and dictionaries of these.
	/// </summary>
	internal class NAllowedTypesBinder : DefaultSerializationBinder
	{
		static readonly string[] suiteAssemblies = { "Dorlevel", "Dorlevel.EFatura.DataObjects", "EFaturaContracts" };
		static readonly Type[] plainTypes = { typeof(object), typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Guid),
			typeof(Nullable<>), typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>) };

		public override Type BindToType(string assemblyName, string typeName)
		{
			return Allowed(base.BindToType(assemblyName, typeName), assemblyName, typeName);
		}

		/// <summary>
		/// Shared with NBinarySerializer: a type name that did not resolve (null) or a type that
		/// fails IsAllowed raises SerializationException naming the type and assembly, so that type
		/// is never instantiated.
		/// </summary>
		internal static Type Allowed(Type type, string assemblyName, string typeName)
		{
			if (type == null || !IsAllowed(type))
				throw new SerializationException($"Type '{typeName}, {assemblyName}' is not allowed to be deserialized");
			return type;
		}

		static bool IsAllowed(Type type)
		{
			// Arrays are judged by their element type, so string[] and Foo[][] follow string and
			// Foo.
			if (type.IsArray)
				return IsAllowed(type.GetElementType());
			// A closed generic needs every type argument allowed and either its open definition
			// allowed or a closed EqualityComparer<> as its base (a dictionary's comparer); for
			// example, Dictionary<string, int> passes, while List<Uri> fails on Uri.
			if (type.IsGenericType && !type.IsGenericTypeDefinition)
				return type.GetGenericArguments().All(IsAllowed) && (IsAllowed(type.GetGenericTypeDefinition())
					|| type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(EqualityComparer<>)); // a dictionary's comparer
			// Any other type passes only if it is primitive, an enum, one of plainTypes, declared
			// in a suite assembly, or declared in an assembly that references the first suite
			// assembly.
			return type.IsPrimitive || type.IsEnum || plainTypes.Contains(type) || suiteAssemblies.Contains(type.Assembly.GetName().Name)
				|| type.Assembly.GetReferencedAssemblies().Any(a => a.Name == suiteAssemblies[0]);
		}
	}
	#endregion

    #region NBinSerialization
    internal class NBinSerialization : NSerializationBase<NBinSerialization, BinaryFormatter>
	{
		protected override BinaryFormatter CreateSerializer()
		{
			// Serialize and Deserialize call this directly rather than GetSerializer, so each call
			// gets a fresh formatter with its own binder.
			return new BinaryFormatter { Binder = new NAllowedTypesBinder() };
		}

		public override string Serialize<TObjectType>(TObjectType objToSerialize)
		{
			return Serialize(objToSerialize as object);
		}

		public override string Serialize(object objToSerialize)
		{
			using (var stream = new MemoryStream())
			{
				CreateSerializer().Serialize(stream, objToSerialize);
				return stream.StreamToStr();
			}
		}

		public override ReturnType Deserialize<ReturnType>(string streamedObj)
		{
			return (ReturnType)Deserialize(streamedObj);
		}

		public override object Deserialize(string streamedObj)
		{
			using (var stream = streamedObj.StrToStream())
			{
				return CreateSerializer().Deserialize(stream);
			}
		}
	}

	internal class NBSONSerialization : NSerializationBase<NBSONSerialization, JsonSerializer>
	{
		protected override JsonSerializer CreateSerializer()
		{
			// TypeNameHandling.All writes a $type entry for every object and collection, so the
			// payload can be read back as object without knowing the root type; the binder checks
			// each of those names on read.
			var jsonSerilizer = new JsonSerializer
			{
				TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple,
				TypeNameHandling = TypeNameHandling.All,
				SerializationBinder = new NAllowedTypesBinder()
			};
			return jsonSerilizer;
		}

		public override string Serialize<TObjectType>(TObjectType objToSerialize)
		{
			return Serialize(objToSerialize as object);
		}

		public override string Serialize(object objToSerialize)
		{
			using (MemoryStream stream = new MemoryStream())
			using (BsonWriter writer = new BsonWriter(stream))
			{
				var ser = GetSerializer();
				ser.Serialize(writer, objToSerialize);
				// Flushing moves any buffered BSON bytes into the stream before it is turned into
				// a string.
				writer.Flush();
				
				return stream.StreamToStr();
			}
		}

		public override ReturnType Deserialize<ReturnType>(string streamedObj)
		{
			return (ReturnType)Deserialize(streamedObj);
		}

		public override object Deserialize(string streamedObj)
		{
			using (var stream = streamedObj.StrToStream())
			{
				// Reading starts at the beginning, whatever position StrToStream leaves the stream
				// at.
				stream.Seek(0, SeekOrigin.Begin);

				var ser = GetSerializer();
				return ser.Deserialize(new BsonReader(stream));
			}
		}
	}

	internal class NDataContractSerialization : NSerializationBase<NDataContractSerialization>
	{
		public override string Serialize<TObjectType>(TObjectType objToSerialize)
		{
			// A null object gives an empty string instead of XML.
			if (objToSerialize.NotAssigned())
			{
				return string.Empty;
			}

			// The contract serializer is built for the static type TObjectType, so a derived
			// instance can be written only if it is a known type of that contract.
			DataContractSerializer dcs = new DataContractSerializer(typeof(TObjectType));
			using (MemoryStream ms = new MemoryStream())
			{
				dcs.WriteObject(ms, objToSerialize);
				ms.Position = 0;
				return ms.StreamToStr();
			}
		}

		public override string Serialize(object objToSerialize)
		{
			// Always throws, because the contract serializer needs a compile-time type; callers
			// must use Serialize<TObjectType>.
			throw new MethodAccessException(
				$"{this.GetType().Name} sınıfı için Generic tipli Serialize metodu kullanılmalıdır.");
		}

		public override ReturnType Deserialize<ReturnType>(string streamedObj)
		{
			if (streamedObj.NotAssigned())
			{
				return default(ReturnType);
			}

			using (MemoryStream memnStream = streamedObj.StrToStream())
			{
				// Every reader quota is raised to int.MaxValue, so large arrays, long strings and
				// deep graphs are not rejected by the default XML limits.
				using (XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(memnStream,
					new XmlDictionaryReaderQuotas
					{
						MaxArrayLength = int.MaxValue,
						MaxBytesPerRead = int.MaxValue,
						MaxDepth = int.MaxValue,
						MaxNameTableCharCount = int.MaxValue,
						MaxStringContentLength = int.MaxValue
					}))
				{
					DataContractSerializer ser = new DataContractSerializer(typeof(ReturnType));
					// Passing true makes ReadObject check that the root element matches
					// ReturnType's contract name before reading.
					return (ReturnType)ser.ReadObject(reader, true);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override object Deserialize(string streamedObj)
		{
			throw new NotSupportedException();
		}
	}

	internal class NJSONSerializationBase<T> : NSerializationBase<T> where T : INSerialization, new()
	{
		public NJSONSerializationBase() : this(false, true)
		{
		}

		/// <summary>
		/// Field initializers run before any constructor body, so the protected constructor below
		/// can adjust these settings; each strategy instance holds its own settings.
		/// </summary>
		private JsonSerializerSettings jss = new JsonSerializerSettings();

		protected NJSONSerializationBase(bool publicPropOnly, bool handleObjectNames = true)
		{
			// Unless the strategy is limited to public members, the resolver also searches
			// non-public members, so private members are written and read as well.
			if (!publicPropOnly)
			{
				var pubFilterResolver = new DefaultContractResolver();
				pubFilterResolver.DefaultMembersSearchFlags |= BindingFlags.NonPublic;
				jss.ContractResolver = pubFilterResolver;
			}

			if (handleObjectNames)
			{
				// Objects, but not arrays, carry a $type entry; names are written without version,
				// and the binder rejects disallowed types when reading.
				jss.TypeNameHandling = TypeNameHandling.Objects;
				jss.TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
				jss.SerializationBinder = new NAllowedTypesBinder();
			}
			else
			{
				// With no type names, the binder is not consulted, and Deserialize(string) returns
				// Json.NET token objects rather than typed ones.
				jss.TypeNameHandling = TypeNameHandling.None;
			}
		}

		/// <summary>
		/// Goes through the settings' Binder property, which shares storage with
		/// SerializationBinder, so a value set here replaces NAllowedTypesBinder for this
		/// singleton.
		/// </summary>
		public override SerializationBinder DefaultBinder
		{
			get => jss.Assigned() ? jss.Binder : null;
			set	
			{
				if (jss.Assigned())
				{
					jss.Binder = value;
				}
			}
		}

		public override string Serialize<TObjectType>(TObjectType objToSerialize)
		{
			return Serialize(objToSerialize as object);
		}

		public override string Serialize(object objToSerialize)
		{
			return JsonConvert.SerializeObject(objToSerialize, jss);
		}

		public override ReturnType Deserialize<ReturnType>(string streamedObj)
		{
			return JsonConvert.DeserializeObject<ReturnType>(streamedObj, jss);
		}

		public override object Deserialize(string streamedObj)
		{
			return JsonConvert.DeserializeObject(streamedObj, jss);
		}
	}

	/// <summary>
	/// Writes public and non-public members, with type names.
	/// </summary>
	internal class NJSONSerialization : NJSONSerializationBase<NJSONSerialization>
	{
		public NJSONSerialization() : base(false, true)
		{
		}
	}

	/// <summary>
	/// Writes public members only, with type names.
	/// </summary>
	internal class NJSONSerializationLight : NJSONSerializationBase<NJSONSerializationLight>
	{
		public NJSONSerializationLight() : base(true, true)
		{
		}
	}

	/// <summary>
	/// Writes public members only, without type names, giving plain JSON.
	/// </summary>
	internal class NJSONSerializationSimple : NJSONSerializationBase<NJSONSerializationSimple>
	{
		public NJSONSerializationSimple() : base(true, false)
		{
		}
	}
	#endregion

	/// <summary>
	/// Entry point for callers: each property returns the NSingleton instance of one strategy.
	/// </summary>
	[ComVisible(false)]
	public class NSerializer
	{
		public static INSerialization Binary => NSingleton<NBinSerialization>.Instance();

		public static INSerialization JSON => NSingleton<NJSONSerialization>.Instance();

		public static INSerialization JSONLight => NSingleton<NJSONSerializationLight>.Instance();

		public static INSerialization JSONSimple => NSingleton<NJSONSerializationSimple>.Instance();

		public static INSerialization BSON => NSingleton<NBSONSerialization>.Instance();

		public static INSerialization DC => NSingleton<NDataContractSerialization>.Instance();
	}

	#region obsolete serializers
	[ComVisible(false), Obsolete("Not used anymore. Use NSerializer.Binary instead if possible", false)]
	public class NBinarySerializer : SerializationBinder
	{
		/// <summary>
		/// The formatter is given this object as its binder, so its reads and writes call back into
		/// BindToName and BindToType below.
		/// </summary>
		BinaryFormatter formatter;
		public NBinarySerializer()
		{
			formatter = new BinaryFormatter { Binder = this };
		}

		public object Deserialize(Stream serializationStream)
		{
			try
			{
				return formatter.Deserialize(serializationStream);
			}
			catch (Exception ex)
			{
				// Every failure is rewrapped in a plain Exception with the original kept as
				// InnerException; the other three methods do the same.
				throw new Exception("Object could not be deserialized with default binary formatter", ex);
			}
		}
		public object DeserializeObject(Byte[] data)
		{
			using (var ms = new MemoryStream(data))
			{
				try
				{
					return formatter.Deserialize(ms);
				}
				catch (Exception ex)
				{
					throw new Exception("Object could not be deserialized with default binary formatter", ex);
				}
			}
		}
		public void Serialize(Stream serializationStream, object entity)
		{
			try
			{
				formatter.Serialize(serializationStream, entity);
			}
			catch (Exception ex)
			{
				throw new Exception("Object could not be serialized with default binary formatter", ex);
			}
		}
		public Byte[] SerializeObject(object entity)
		{
			using (var ms = new MemoryStream())
			{
				try
				{
					formatter.Serialize(ms, entity);
					return ms.ToArray();
				}
				catch (Exception ex)
				{
					throw new Exception("Object could not be serialized with default binary formatter", ex);
				}
			}
		}

		/// <summary>
		/// When writing, a type assignable to one of NToolkit.Serializer.BaseSerilizableTypes (the
		/// listed type itself included) is recorded under its direct base type's name, so reading
		/// it back creates that base type. Any other type gets null names, which leaves the
		/// formatter's own naming in place.
		/// </summary>
		public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = null;
			typeName = null;

			if (serializedType == null) return;

			if (serializedType.BaseType != null)
			{
				foreach (var ser in NToolkit.Serializer.BaseSerilizableTypes)
				{
					if (ser.IsAssignableFrom(serializedType))
					{
						assemblyName = serializedType.BaseType.Assembly.FullName;
						typeName = serializedType.BaseType.FullName;
						return;
					}
				}
			}
			base.BindToName(serializedType, out assemblyName, out typeName);
		}
		public override Type BindToType(string assemblyName, string typeName)
		{
			// Reads resolve the plain "typeName, assemblyName" string and then apply the same
			// allowed-types check as NAllowedTypesBinder.
			return NAllowedTypesBinder.Allowed(Type.GetType(string.Format("{0}, {1}", typeName, assemblyName)), assemblyName, typeName);
		}
	}

	[ComVisible(false), Obsolete("Not used anymore. Use NSerializer.DC instead if possible", false)]
	public static class NDCSerialization
	{

		/// <summary>
		/// Uses the same contract XML and reader quotas as NSerializer.DC, but without its null
		/// checks on either side.
		/// </summary>
		public static string Serialize<T>(T objToSerialize)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				DataContractSerializer serializer1 = new DataContractSerializer(typeof(T));
				serializer1.WriteObject(stream, objToSerialize);
				return stream.StreamToStr();
			}
		}
		public static T Deserialize<T>(string serializedObject)
		{
			var quotas = new XmlDictionaryReaderQuotas()
			{
				MaxArrayLength = int.MaxValue,
				MaxBytesPerRead = int.MaxValue,
				MaxDepth = int.MaxValue,
				MaxNameTableCharCount = int.MaxValue,
				MaxStringContentLength = int.MaxValue
			};
			using (MemoryStream stream = serializedObject.StrToStream())
			{
				using (XmlDictionaryReader reader = System.Xml.XmlDictionaryReader.CreateTextReader(stream, quotas))
				{
					DataContractSerializer serializer = new DataContractSerializer(typeof(T));
					return (T)serializer.ReadObject(reader, true);
				}
			}
		}
	}

	[ComVisible(false), Obsolete("Not used anymore. Use NSerializer.JSON instead if possible", false)]
	public static class NJsonSerializer
	{
		/// <summary>
		/// Writes a JSON array with one object per item that holds only the listed fields, each
		/// value taken by DataBinder.Eval, which also accepts property paths such as
		/// "Customer.Name"; for example, two items and the field list ["Id"] give
		/// [{"Id":1},{"Id":2}].
		/// </summary>
		public static string Serialize<T>(ICollection<T> list, IList<string> fieldsToSerialize)
		{
			StringBuilder sb = new StringBuilder();
			using (StringWriter sw = new StringWriter(sb))
			using (JsonWriter writer = new JsonTextWriter(sw))
			{
				writer.WriteStartArray();      //start A

				foreach (T item in list)
				{
					writer.WriteStartObject();       //start Obj
					foreach (string field in fieldsToSerialize)
					{
						writer.WritePropertyName(field);
						writer.WriteValue(DataBinder.Eval(item, field));
					}
					writer.WriteEndObject();        //end Obj
				}

				// Closes the array opened before the loop.
				writer.WriteEnd();
				return sb.ToString();
			}
		}
	} 
	#endregion

}
