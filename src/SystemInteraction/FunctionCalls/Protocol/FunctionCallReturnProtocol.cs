/*
 * Reply message that answers one function call request. It carries the call's Guid, an optional
 * exception raised during the call, and the result as bytes. Custom serialization writes and reads
 * exactly three named entries, so both sides must keep the names in step. The public constructor
 * enforces a non-empty Guid and non-null data. The deserialization constructor checks neither, so
 * a received instance may hold defaults.
 */
namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls.Protocol
{
    #region Namespaces.

    using System;
    using System.Runtime.Serialization;

    #endregion


    /// <summary>
    /// This is a function call return protocol which must be used as answer to a function call request.
    /// </summary>
    [Serializable]
    public class FunctionCallReturnProtocol : ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionCallReturnProtocol"/> class.
        /// </summary>
        /// <param name="functionCallGuid">The function call unique id.</param>
        /// <param name="exception">The exception which occured during the function call.</param>
        /// <param name="data">The function call data.</param>
        /// <exception cref="ArgumentException">'functionCallGuid' cannot be Guid.Empty</exception>
        /// <exception cref="ArgumentNullException">'data'</exception>
        public FunctionCallReturnProtocol(Guid functionCallGuid, Exception exception, byte[] data)
        {
            // The id must identify a real call, so Guid.Empty is refused.
            if (functionCallGuid == Guid.Empty)
            {
                throw new ArgumentException("'functionCallGuid' cannot be Guid.Empty.", "functionCallGuid");
            }

            // An empty array is allowed, and exception may be null to report a call that did not
            // fail.
            if (data == null)
            {
                throw new ArgumentNullException("data", "'data' cannot be null.");
            }


            this.FunctionCallGuid = functionCallGuid;
            this.Exception = exception;
            this.Data = data;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionCallReturnProtocol"/> class.
        /// </summary>
        protected FunctionCallReturnProtocol(SerializationInfo info, StreamingContext context)
        {
            // Entries are matched by name, and unknown names are ignored. A missing entry leaves
            // its property at its default, Guid.Empty or null, because no validation runs here.
            if (info != null)
            {
                foreach (SerializationEntry serializationEntry in info)
                {
                    switch (serializationEntry.Name)
                    {
                        case "FunctionCallGuid":
                        {
                            // This is an unboxing cast, so an entry holding any type other than
                            // Guid throws InvalidCastException.
                            this.FunctionCallGuid = (Guid) serializationEntry.Value;
                            break;
                        }

                        case "Exception":
                        {
                            this.Exception = (Exception) serializationEntry.Value;
                            break;
                        }

                        case "Data":
                        {
                            this.Data = (byte[]) serializationEntry.Value;
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These three names must match the cases in the deserialization constructor; renaming
            // one side silently drops that value on the round trip.
            if (info != null)
            {
                info.AddValue("FunctionCallGuid", this.FunctionCallGuid);
                // The exception is stored as part of the object graph, so it must itself be
                // serializable. A null value is stored as null.
                info.AddValue("Exception", this.Exception);
                info.AddValue("Data", this.Data);
            }
        }


        /// <summary>
        /// Gets the unique id of the function call.
        /// </summary>
        /// <value>
        /// The function call unique id.
        /// </value>
        public Guid FunctionCallGuid { get; private set; }

        /// <summary>
        /// Gets the exception which occured during the function call.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Gets the function call data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public byte[] Data { get; private set; }
    }
}
