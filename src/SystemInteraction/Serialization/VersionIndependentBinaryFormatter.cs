/*
 * Wraps BinaryFormatter with a binder that resolves stored type names without regard to assembly
 * version. The binder first tries Type.GetType on the bare type name and then searches the
 * assemblies already loaded. It caches each hit per binder under the type and assembly name. An
 * optional list of allowed types is checked on every bind. Serialization passes straight through,
 * and only reading is affected.
 */
namespace Evberen.XO.Utility.SystemInteraction.Serialization
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    public class VersionIndependentBinaryFormatter
    {
        /// <summary>
        /// Each wrapper owns its own formatter and binder, so the type cache is never shared
        /// between instances.
        /// </summary>
        private readonly BinaryFormatter binaryFormatter;

        public VersionIndependentBinaryFormatter()
        {
            this.binaryFormatter = new BinaryFormatter();
            // Without a list, the binder accepts every type it can resolve.
            this.binaryFormatter.Binder = new VersionIndependentSerializationBinder();
        }

        /// <summary>
        /// Deserializes only the given types and types derived from them; any other type in a
        /// stream throws a <see cref="SerializationException"/>.
        /// </summary>
        public VersionIndependentBinaryFormatter(Type[] allowedTypes)
        {
            this.binaryFormatter = new BinaryFormatter();
            this.binaryFormatter.Binder = new VersionIndependentSerializationBinder(allowedTypes);
        }

        public object Deserialize(Stream serializationStream)
        {
            return this.binaryFormatter.Deserialize(serializationStream);
        }

        public void Serialize(Stream serializationStream, object graph)
        {
            this.binaryFormatter.Serialize(serializationStream, graph);
        }
    }

    public class VersionIndependentSerializationBinder : SerializationBinder
    {
        // This method uses Hashtable, because there is no prior declared generic type for less to Framework 4.0. (So that the XOSC can use it.)
        private Hashtable types = new Hashtable();
        /// <summary>
        /// Null allows every type.
        /// </summary>
        private readonly Type[] allowedTypes;

        public VersionIndependentSerializationBinder()
        {
        }

        public VersionIndependentSerializationBinder(Type[] allowedTypes)
        {
            this.allowedTypes = allowedTypes;
        }
        
        public override Type BindToType(string assemblyName, string typeName)
        {
			// The key holds the full stored assembly name, so the same type recorded under two
			// assembly versions gets two cache entries that point to one Type.
			string namekey = string.Format("{0}, {1}", typeName, assemblyName);			
			Type deserializetype = types[namekey] as Type;
			
            if (deserializetype == null)
			{
				// Only the type name is used for the lookup, and this is what lets data written by
				// another assembly version bind to the loaded type.
				deserializetype = GetVersionIndependentType(typeName);
				if (deserializetype != null)
				{
					// Only successful lookups are cached; a name that fails to resolve is searched
					// for again on every bind.
					types.Add(namekey, deserializetype);
				}
			}
            // A type that is not allowed is refused before the formatter can create it.
            if (allowedTypes != null && (deserializetype == null || !allowedTypes.Any(allowedType => allowedType.IsAssignableFrom(deserializetype))))
            {
                // A type passes when it is assignable to any allowed type, so subclasses of an
                // allowed type are accepted. When a list exists, a name that cannot be resolved is
                // also refused.
                throw new SerializationException(string.Format("The type '{0}' is not allowed in this stream.", typeName));
            }
            return deserializetype;

        }

        private static Type GetVersionIndependentType(string typeName)
        {
            // A bare type name is found this way only in the calling assembly or the core library,
            // which is why the loaded-assembly search follows.
            Type deserializetype = Type.GetType(typeName);

            if (deserializetype != null)
            {
                return deserializetype;
            }

			// The first loaded assembly that defines the name wins, and no new assembly is loaded.
			Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetType(typeName) != null);
            if (assembly != null)
            {
                return assembly.GetType(typeName);
            }

            return null;
        }
    }
}
