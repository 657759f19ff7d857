/*
 * Resolves types from assembly-qualified names, with optional inner type names, through a
 * process-wide cache. It can also create instances of those types. Lookups compare names with
 * spaces removed against each cached entry. A miss adds a new NTypeCacheInfo, whose ResultingType
 * is returned. CreateInstance resolves the type, then calls a parameterless constructor through IL
 * emitted at run time.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using Dorlevel.Framework.Utils.Extensions;

namespace Dorlevel.Framework.Types
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class NTypeCache
    {
        /// <summary>
        /// Signature of the emitted factory: no arguments, returns the new object.
        /// </summary>
        private delegate object TypeCacheMethodInvoker();

        /// <summary>
        /// Entries are never removed; every lookup scans them all.
        /// </summary>
        private static ConcurrentBag<NTypeCacheInfo> cache = new ConcurrentBag<NTypeCacheInfo>();

        private static TypeCacheMethodInvoker CreateMethod(ConstructorInfo target)
        {
            // The method is owned by the constructor's declaring type, which gives it that type's
            // member access.
            var dynamicMethod = new DynamicMethod(string.Empty, typeof(object), new Type[0], target.DeclaringType);
            var ilGen = dynamicMethod.GetILGenerator();
            ilGen.DeclareLocal(target.DeclaringType);
            // The IL calls the constructor with newobj and returns the new object; the local store
            // and load do not change the result.
            ilGen.Emit(OpCodes.Newobj, target);
            ilGen.Emit(OpCodes.Stloc_0);
            ilGen.Emit(OpCodes.Ldloc_0);
            ilGen.Emit(OpCodes.Ret);
            // A new dynamic method is built on every call; the factory is not cached.
            return (TypeCacheMethodInvoker)dynamicMethod.CreateDelegate(typeof(TypeCacheMethodInvoker));
        }

        private static NTypeCacheInfo FindFromCache(string outerType, string[] innerTypes)
        {
            // Spaces are removed on both sides, so "A, B" and "A,B" give the same key.
            string innerTypesKey = NTypeCacheInfo.MergeInnerTypes(innerTypes).Replace(" ", "");
            outerType = outerType.Replace(" ", "");
            foreach (var cached in cache)
            {
                if (cached.BaseType.Replace(" ", "") == outerType
                    && cached.MergedInnerTypes.Replace(" ", "") == innerTypesKey)
                    return cached;
            }
            return null;
        }

        private static NTypeCacheInfo AddtoCache(string outerType, string[] innerTypes)
        {
            var retVal = new NTypeCacheInfo(outerType, innerTypes);
            cache.Add(retVal);
            return retVal;
        }

        private static Type Internal_GetFromCache(string outerType, string[] innerTypes, bool CreateIfNotFound)
        {
            var type = FindFromCache(outerType, innerTypes);

            if (type.NotAssigned() && CreateIfNotFound)
                type = AddtoCache(outerType, innerTypes);

            // Returns null only when nothing is found and creation is off; all public entry points
            // pass true.
            return (type.Assigned()) ? type.ResultingType : null;
        }

        // Creates an object of given type with the given args
        private static object Internal_CreateInstance(Type objType, params object[] args)
        {
            // The public callers pass null, which reaches here as a null array. That selects
            // Type.EmptyTypes and so the parameterless constructor.
            var argTypes = (args.NotAssigned()) ? Type.EmptyTypes : args.Select(a => a.GetType()).ToArray();
            // If no constructor matches, GetConstructor returns null and CreateMethod fails on it.
            return CreateMethod(objType.GetConstructor(argTypes))();
        }

        // Gets type from type cache or adds it
        public static Type GetFromCache(string assemblyQualifiedTypeName)
        {
            // A plain type is cached with an empty inner-type list.
            return Internal_GetFromCache(assemblyQualifiedTypeName, new string[] { }, true);
        }
        public static Type GetFromCache(string assemblyQualifiedTypeName, string[] innerTypes)
        {
            return Internal_GetFromCache(assemblyQualifiedTypeName, innerTypes, true);
        }

        // Creates an instance using the given full type name.
        public static object CreateInstance(string assemblyQualifiedTypeName)
        {
            return Internal_CreateInstance(Internal_GetFromCache(assemblyQualifiedTypeName, new string[] { }, true), null);
        }
        public static object CreateInstance(string assemblyQualifiedTypeName, string[] innerTypes)
        {
            return Internal_CreateInstance(Internal_GetFromCache(assemblyQualifiedTypeName, innerTypes, true), null);
        }
    }
}
