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
        private readonly BinaryFormatter binaryFormatter;

        public VersionIndependentBinaryFormatter()
        {
            this.binaryFormatter = new BinaryFormatter();
            this.binaryFormatter.Binder = new VersionIndependentSerializationBinder();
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
        
        public override Type BindToType(string assemblyName, string typeName)
        {
			string namekey = string.Format("{0}, {1}", typeName, assemblyName);			
			Type deserializetype = types[namekey] as Type;
			
            if (deserializetype == null)
			{
				deserializetype = GetVersionIndependentType(typeName);
				if (deserializetype != null)
				{
					types.Add(namekey, deserializetype);
				}
			}
            return deserializetype;
        }

        private static Type GetVersionIndependentType(string typeName)
        {
            Type deserializetype = Type.GetType(typeName);

            if (deserializetype != null)
            {
                return deserializetype;
            }

			Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetType(typeName) != null);
            if (assembly != null)
            {
                return assembly.GetType(typeName);
            }

            return null;
        }
    }
}
