/*
 * Exception thrown when a function call ends with a non-success result code. Its message comes
 * from FunctionCallResult; for example, code 0 gives "Unknown function call error". The code
 * survives binary serialization under the entry name "FunctionCallResult".
 */
using System;
using System.Runtime.Serialization;

namespace Evberen.XO.Utility.SystemInteraction.FunctionCalls
{
	[Serializable]
	public class FunctionCallException : Exception
	{
		public readonly int FunctionCallResult;

		public FunctionCallException(int functionCallResult) : base(new FunctionCallResult(functionCallResult).Message)
		{
			FunctionCallResult = functionCallResult;
		}

		protected FunctionCallException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			if (info == null)
			{
				return;
			}

			// Entries are matched by name, so this key must equal the one GetObjectData writes;
			// other entries are skipped.
			foreach (SerializationEntry serializationEntry in info)
			{
				switch (serializationEntry.Name)
				{
					case "FunctionCallResult":
						FunctionCallResult = (int) serializationEntry.Value;
						break;
				}
			}
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			if (info == null)
			{
				return;
			}

			info.AddValue("FunctionCallResult", FunctionCallResult);
		}
	}
}
