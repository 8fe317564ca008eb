/*
 * Exchanges simple values between windows in two ways. Integers are posted asynchronously as a
 * registered window message, whose wParam tags the type and whose lParam carries the value;
 * strings go synchronously as WM_COPYDATA. The target is every top-level window when no
 * point-to-point title is set, otherwise the window found by that title on each send. Incoming
 * messages of either kind are decoded in WndProc and raised through MessageReceived as a boxed
 * int, long or string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Evberen.XO.Utility.SystemInteraction.WindowsMessaging
{
    /// <summary>
    /// Sends and receives window messages.
    /// </summary>
    public class WindowMessaging : NativeWindow, IDisposable
    {
        /// <summary>
        /// The standard Win32 message number for WM_COPYDATA. WndProc also uses it as a type tag,
        /// and it cannot clash with the MessageType values 0 to 2.
        /// </summary>
        internal const int WM_COPYDATA = 0x004A;

        #region Fields
        /// <summary>
        /// Name of the default window message name.
        /// </summary>
        internal const string DefaultWindowMessagingId = "EVBEREN_WINDOW_MESSAGING_ID{6312238E-1C85-490f-8047-696B6417D8F5}";

        #region Message types
        /// <summary>
        /// Type tags sent in wParam with the registered message.
        /// </summary>
        internal struct MessageType
        {
            internal const int Int32 = 0;
            internal const int Int64 = 1;
            internal const int String = 2;
        }
        #endregion // Message types

        /// <summary>
        /// Hold the pointer of the point to point window title.
        /// </summary>
        private string pointToPointName;
        /// <summary>
        /// The windows message name.
        /// </summary>
        private string messageIdName;
        /// <summary>
        /// The messagaId
        /// </summary>
        private IntPtr messageId;
        private bool disposed = false;
        /// <summary>
        /// Used as the target when no point-to-point title is given, so posts reach all top-level
        /// windows.
        /// </summary>
        internal readonly IntPtr HWND_BROADCAST = (IntPtr)0xffff;

        /// <summary>
        /// lpData is marshaled as a pointer to an ANSI copy of the string, so the struct can be
        /// passed by ref to SendMessage and read back with GetLParam.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage")]
        public static extern IntPtr RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern IntPtr PostMessage(IntPtr hwnd, IntPtr wMsg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern IntPtr PostMessage(IntPtr hwnd, IntPtr wMsg, int wParam, long lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern IntPtr PostMessage(IntPtr hwnd, IntPtr msg, int wParam, IntPtr lParam);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(int hwnd, int msg, int wParam, ref COPYDATASTRUCT lParam);

        #region Delegates

        public delegate void ReceivedMessageHandler(object obj);
        #endregion //Delegates

        #region Events
        public event ReceivedMessageHandler MessageReceived;
        #endregion // Events
        #endregion //Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowMessaging"/> class.
        /// </summary>
        public WindowMessaging() : this(WindowMessaging.DefaultWindowMessagingId) { ; }
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowMessaging"/> class.
        /// </summary>
        /// <param name="ID">The ID.</param>
        public WindowMessaging(string ID) : this(ID, null) { ; }
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowMessaging"/> class.
        /// </summary>
        /// <param name="ID">The ID.</param>
        public WindowMessaging(string ID, string pointToPointName)
        {
            this.pointToPointName = pointToPointName;
            this.messageIdName = ID;

            //Assign default values to the parameter used when creating a win
            CreateParams createParams = new CreateParams();
            // The caption is empty when no title is given. With a title, other instances find this
            // window by it through WindowHandle.
            createParams.Caption = pointToPointName ?? string.Empty;

            //Create the actual window
            this.CreateHandle(createParams);
        }
        #endregion //Constructors

        /// <summary>
        /// Gets the window handle.
        /// </summary>
        /// <value>The window handle.</value>
        public IntPtr WindowHandle
        {
            get
            {
                // Evaluated on every access, so a title that matches no window gives IntPtr.Zero.
                if (pointToPointName == null)
                {
                    return HWND_BROADCAST;
                }
                else
                {
                    return FindWindow(null, pointToPointName);
                }
            }
        }
        #region Properties
        /// <summary>
        /// Gets the message id.
        /// </summary>
        /// <value>The message id.</value>
        public IntPtr MessageId
        {
            get
            {
                // Registered lazily on first access. RegisterWindowMessage returns the same number
                // for the same name in every process, which is how sender and receiver agree on
                // it, and a zero result is retried on the next access.
                if (IntPtr.Zero.Equals(messageId))
                {
                    this.messageId = RegisterWindowMessage(messageIdName);

                    if (OperationSystemInformation.IsHigherOrEqualWindowsVista)
                    {   
                        // Starting with Windows Vista, window messages from processes with a lower integrity level are blocked by UIPI.
                        // From the MSDN:
                        // To allow a message to be received, an application can call the ChangeWindowMessageFilter function.
                        // Use the ChangeWindowMessageFilterEx function to allow or block messages.
                        // <see cref="http://msdn.microsoft.com/en-us/library/ms644946.aspx">MSDN: ChangeWindowMessageFilterEx function</see>
                        Win32ApiMessages.ChangeWindowMessageFilter((uint)messageId.ToInt64(),Win32ApiMessages.MSGFLT_ADD);
                    }
                }

                return messageId;
            }
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="stringValue">The string value.</param>
        public void SendMessage(string stringValue)
        {
            // "abc" gives 3 bytes here, so cbData becomes 4 including the terminator.
            byte[] bytes = Encoding.Default.GetBytes(stringValue);
            int length = bytes.Length;
            COPYDATASTRUCT copyData;

            // Assign data content
            copyData.dwData = (IntPtr)100;
            // The string is sent synchronously, so the marshaled copy lives until the target has
            // handled it.
            copyData.lpData = stringValue;
            copyData.cbData = length + 1; // Add 1 for trailing "0x00" undefined character. 

            // Send the string
            SendMessage(WindowHandle.ToInt32(), WM_COPYDATA, 0, ref copyData);
        }
        
        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="int32Value">The int32 value.</param>
        public void SendMessage(int int32Value)
        {
            // Posting returns at once; the value arrives as the lParam of the registered message,
            // with wParam 0.
            PostMessage(WindowHandle, MessageId,MessageType.Int32, int32Value);
        }

        /// <summary>
        /// Sends the message.
        /// </summary>
        /// <param name="int64Value">The int64 value.</param>
        public void SendMessage(long int64Value)
        {
            // LPARAM is pointer-sized, so the value travels as an IntPtr; a 32-bit process
            // cannot post a value beyond its range and throws OverflowException.
            PostMessage(WindowHandle, MessageId,MessageType.Int64, new IntPtr(int64Value));            
        }

        /// <summary>
        /// Overridden. tells the window how to respond the the window messages
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            object messageObject = null;
            int messageType;
            // Reading MessageId here registers the message on the first call if nothing else has,
            // so incoming registered messages are recognized even if this instance never sent one.
            if (m.Msg == MessageId.ToInt32() || m.Msg == WM_COPYDATA)
            {
                try
                {
                    // For WM_COPYDATA the wParam is not a type tag, so the message number itself
                    // selects the decoding branch.
                    messageType = m.Msg == WM_COPYDATA ? WM_COPYDATA : (int)m.WParam;

                    switch (messageType)
                    {
                        case MessageType.String:
                            messageObject = Marshal.PtrToStringAnsi(m.LParam);
                            break;
                        case MessageType.Int32:
                            // The explicit IntPtr-to-int conversion throws OverflowException for a
                            // value beyond 32 bits, which the catch below reports.
                            messageObject = (int)m.LParam;
                            break;
                        case MessageType.Int64:
                            messageObject = m.LParam.ToInt64();
                            break;
                        case WM_COPYDATA:
                            // GetLParam marshals the COPYDATASTRUCT from lParam, and the string is
                            // read from the ANSI text lpData points to.
                            messageObject = ((COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT))).lpData;
                            break;
                        default:
                            // An unknown tag leaves messageObject null, and handlers still receive
                            // that null.
                            break;
                    }

                    if (MessageReceived != null)
                    {
                        // Raised synchronously on the window's thread, inside the window
                        // procedure.
                        MessageReceived(messageObject);
                    }
                }
                catch (Exception exception)
                {
                    // A failure in decoding or in a handler goes to the application's handler.
                    Application.OnThreadException(exception);
                }

            }
            // Every message, handled here or not, also goes to the default handling.
            base.WndProc(ref m);
        }
        #endregion // Methods

		#region IDisposable
		/// <summary>
		/// The finalizer goes through the same path with disposing false.
		/// </summary>
		~WindowMessaging()
		{
			Dispose(false);
		}

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				// ReleaseHandle detaches the handle from this object; unlike DestroyHandle, which
				// the other receivers here call, it does not destroy the window.
				if (!Handle.Equals(IntPtr.Zero))
				{
					ReleaseHandle();
				}
			}

			// Marks the instance disposed even when no handle was held, so later calls do nothing.
			disposed = true;
		}
        #endregion // IDisposable
    }
}
