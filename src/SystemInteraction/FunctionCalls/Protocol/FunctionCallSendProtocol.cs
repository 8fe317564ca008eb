/*
 * Wire format for a call request. It uses ISerializable so only the GUID, name and argument bytes
 * are stored, under fixed entry names, and the receiving process reads them back in the
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls.Protocol
{
    /// <summary>
	/// Defines the communication between a function called and function caller.
	/// </summary>
	[Serializable]
	public class FunctionCallSendProtocol : ISerializable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionCallSendProtocol"/> class.
		/// </summary>
		/// <param name="functionCallGuid">The function call GUID.</param>
		/// <param name="name">The name.</param>
		/// <param name="exception">The exception.</param>
		/// <param name="data">The data.</param>
		public FunctionCallSendProtocol(Guid functionCallGuid, string name, Exception exception, byte[] data)
		{
			FunctionCallGuid = functionCallGuid;
			Name = name;
			Data = data;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FunctionCallSendProtocol"/> class.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <param name="context">The context.</param>
		protected FunctionCallSendProtocol(SerializationInfo info, StreamingContext context)
		{
			// Entries are matched by name in any order, and unknown names are ignored. A missing
			// entry leaves its property at its default, Guid.Empty or null; a null Name is later
			// rejected by the FunctionCall constructor.
			foreach (SerializationEntry serializationEntry in info)
			{
				switch (serializationEntry.Name)
				{
					case "FunctionCallGuid":
						FunctionCallGuid = (Guid)serializationEntry.Value;
						break;
					case "Name":
						Name = (string)serializationEntry.Value;
						break;
					case "Data":
						Data = (byte[])serializationEntry.Value;
						break;
				}
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These keys must match the cases in the serialization constructor exactly, or the
			// value is dropped on reading.
			info.AddValue("FunctionCallGuid", FunctionCallGuid);
			info.AddValue("Name", Name);
			info.AddValue("Data", Data);
		}

		#region Properties
		/// <summary>
		/// Gets the function call GUID.
		/// </summary>
		/// <value>The function call GUID.</value>
		public Guid FunctionCallGuid { get; private set; }
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }
		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>The data.</value>
		public byte[] Data { get; private set;}
		#endregion // Properties
	}
}
