/*
 * Converts string argument arrays and arbitrary serializable objects to byte arrays and back
 * through VersionIndependentBinaryFormatter. Methods work in pairs: FromArgumentsToBinary with
 * FromBinaryToArguments, and FromClassToBinary with FromBinaryToClass. Serializing accepts any
 * graph. On the way back, FromBinaryToArguments restricts the stream to string arrays, while
 * FromBinaryToClass accepts any type the binder can resolve. A null input always throws
 * ArgumentNullException before any stream is created.
 */
namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls.Conversion
{
    #region Namespaces.

    using System;
    using System.IO;

    using Evberen.XO.Utility.SystemInteraction.Serialization;

    #endregion


    /// <summary>
    /// This class provides conversion methods from and to binary arrays.
    /// </summary>
    public static class FunctionCallBinaryConvert
    {
        /// <summary>
        /// Converts a binary array to function call function arguments.
        /// </summary>
        /// <param name="data">
        /// The binary array.
        /// </param>
        /// <returns>
        /// The arguments given in 'data'
        /// </returns>
        public static string[] FromBinaryToArguments(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "'data' cannot be null.");
            }

            string[] arguments;

            using (MemoryStream ms = new MemoryStream(data))
            {
                // Arguments arrive from other processes, so nothing but a string array is read.
                VersionIndependentBinaryFormatter bf = new VersionIndependentBinaryFormatter(new Type[] { typeof(string[]) });
                // The binder throws SerializationException as soon as the stream names any type
                // other than string[], so nothing else is built. A valid stream therefore reaches
                // this cast only as a string array.
                arguments = (string[]) bf.Deserialize(ms);

            }

            return arguments;
        }


        /// <summary>
        /// Converts function call function arguments to a binary array.
        /// </summary>
        /// <param name="arguments">
        /// The arguments to convert.
        /// </param>
        /// <returns>
        /// The given arguments as a binary array.
        /// </returns>
        public static byte[] FromArgumentsToBinary(string[] arguments)
        {
            if (arguments == null)
            {
                throw new ArgumentNullException("arguments", "'arguments' cannot be null.");
            }


            byte[] data;

            using (MemoryStream ms = new MemoryStream())
            {
                VersionIndependentBinaryFormatter bf = new VersionIndependentBinaryFormatter();
                // The array is written as one object graph; string elements may be null.
                bf.Serialize(ms, arguments);

                // ToArray returns only the bytes written, not the stream's whole internal buffer.
                data = ms.ToArray();
            }

            return data;
        }


        /// <summary>
        /// Converts a class instance to a binary array.
        /// </summary>
        /// <param name="classInstance">
        /// The class to convert.
        /// </param>
        /// <returns>
        /// The given class instance as a binary array.
        /// </returns>
        public static byte[] FromClassToBinary(object classInstance)
        {
            if (classInstance == null)
            {
                throw new ArgumentNullException("classInstance", "'classInstance' cannot be null.");
            }


            byte[] data;

            using (MemoryStream ms = new MemoryStream())
            {
                VersionIndependentBinaryFormatter bf = new VersionIndependentBinaryFormatter();
                // Every type in the graph must be serializable; otherwise the formatter throws and
                // no bytes are returned.
                bf.Serialize(ms, classInstance);

                data = ms.ToArray();
            }

            return data;
        }


        /// <summary>
        /// Converts a binary array to a class instance.
        /// </summary>
        /// <param name="data">
        /// The binary array.
        /// </param>
        /// <returns>
        /// The class instance.
        /// </returns>
        public static object FromBinaryToClass(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "'data' cannot be null.");
            }

            object obj;

            using (MemoryStream ms = new MemoryStream(data))
            {
                VersionIndependentBinaryFormatter bf = new VersionIndependentBinaryFormatter();
                // No allowed-type list is given here, so every type the binder resolves is
                // accepted, and the caller must cast the returned object itself.
                obj = bf.Deserialize(ms);
            }

            return obj;
        }
    }
}
