/*
 * Exception for UAC set to never notify; the parameterless form reports text from a resource
 * class, while the other constructors report the message passed in.
 */
using System;
using System.Runtime.Serialization;

namespace Evberen.XO.Utility.Uac
{
    [Serializable]
    public class UacLevelNeverNotifyNotSupportedException : Exception
    {
        /// <summary>
        /// Only the parameterless constructor sets this; the message constructors and the
        /// serialization constructor leave it false, so Message returns base.Message for them.
        /// </summary>
        private bool useDefaultMessage = false;

        public UacLevelNeverNotifyNotSupportedException()
        {
            this.useDefaultMessage = true;
        }

        public UacLevelNeverNotifyNotSupportedException(string message) : base(message)
        { }

        public UacLevelNeverNotifyNotSupportedException(string message, Exception innerException) : base(message, innerException)
        { }

        protected UacLevelNeverNotifyNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }

        public override string Message
        {
            get
            {
                if (this.useDefaultMessage)
                {
                    return UacLevelNeverNotifyNotSupportedExceptionResource.Message;
                }
                else
                {
                    return base.Message;
                }
            }
        }
    }
}
