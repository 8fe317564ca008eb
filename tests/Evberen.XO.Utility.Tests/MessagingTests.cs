/*
 * Exercises cross-window function calls and window messaging end to end. A FunctionCallSender
 * finds a FunctionCallReceiver by window title and sends it a FunctionCall whose arguments are
 * packed by FunctionCallBinaryConvert. It gets back either the Dispatcher's packed result or the
 * dispatcher's exception, raised again on the sending side. Each test puts a fresh GUID in the
 * title so that receivers left behind by other tests are not found. Receivers that run on their
 * own thread signal a ManualResetEvent before Application.Run, and the sender is created only
 * after that signal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using Evberen.XO.Utility.ExceptionHandling;
using Evberen.XO.Utility.SystemInteraction.FunctionCalls;
using Evberen.XO.Utility.SystemInteraction.FunctionCalls.Conversion;
using Evberen.XO.Utility.SystemInteraction.WindowsMessaging;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    /// <summary>
    /// Serializable type used as a payload the receiver should refuse: the static Created flag is
    /// set only by the deserialization constructor, so it stays false unless something deserializes
    /// an instance.
    /// </summary>
    [Serializable]
    public class Unexpected : ISerializable
    {
        public static bool Created;

        public Unexpected()
        {
        }

        protected Unexpected(SerializationInfo info, StreamingContext context)
        {
            Created = true;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }

    public class MessagingTests
    {
        /// <summary>
        /// Test dispatcher that unpacks the argument strings and throws for the name "Fail",
        /// putting the first argument in the message. For any other name it returns one string made
        /// of the name, a colon and the arguments joined by "+", so "Add" with "1" and "2" yields
        /// "Add:1+2".
        /// </summary>
        private class Dispatcher : IFunctionCallDispatcher
        {
            public FunctionCallReturnValue Execute(FunctionCall functionCall)
            {
                string[] arguments = FunctionCallBinaryConvert.FromBinaryToArguments(functionCall.ArgumentData);
                if (functionCall.Name == "Fail")
                {
                    throw new InvalidOperationException("failed: " + arguments[0]);
                }
                return new FunctionCallReturnValue(FunctionCallBinaryConvert.FromArgumentsToBinary(new[] { functionCall.Name + ":" + string.Join("+", arguments) }));
            }
        }

        [Fact]
        public void FunctionCallReachesTheDispatcherByWindowTitle()
        {
            // No Dispose: Mono's DestroyWindow cannot destroy a NativeWindow that is not a Control.
            string title = "Receiver " + Guid.NewGuid();
            new FunctionCallReceiver(title, new Dispatcher());
            FunctionCallSender sender = new FunctionCallSender(title);

            // The receiver lives on the test thread itself, which runs no message loop, and the
            // call is still expected to return the dispatcher's result.
            FunctionCallReturnValue result = sender.Send(new FunctionCall("Add", FunctionCallBinaryConvert.FromArgumentsToBinary(new[] { "1", "2" })));


            Assert.Equal(new[] { "Add:1+2" }, FunctionCallBinaryConvert.FromBinaryToArguments(result.ReturnValueData));
            // The dispatcher's InvalidOperationException is expected to come out of Send with its
            // message unchanged.
            InvalidOperationException thrown = Assert.Throws<InvalidOperationException>(
                () => sender.Send(new FunctionCall("Fail", FunctionCallBinaryConvert.FromArgumentsToBinary(new[] { "x" }))));
            Assert.Equal("failed: x", thrown.Message);
        }

        [Fact]
        public void FunctionCallReachesAReceiverOnAnotherUiThread()
        {
            string title = "Receiver " + Guid.NewGuid();
            ManualResetEvent created = new ManualResetEvent(false);
            // Creating the receiver on this thread ties its window to a thread that runs
            // Application.Run, so calls are handled there and not on the test thread.
            Thread receiverThread = new Thread(() =>
            {
                new FunctionCallReceiver(title, new Dispatcher());
                created.Set();
                Application.Run();
            });
            receiverThread.SetApartmentState(ApartmentState.STA);
            // Background, so the endless Application.Run does not keep the process alive after the
            // test.
            receiverThread.IsBackground = true;
            receiverThread.Start();
            created.WaitOne();
            FunctionCallSender sender = new FunctionCallSender(title);

            FunctionCallReturnValue first = sender.Send(new FunctionCall("Add", FunctionCallBinaryConvert.FromArgumentsToBinary(new[] { "1", "2" })));
            FunctionCallReturnValue second = sender.Send(new FunctionCall("Mul", FunctionCallBinaryConvert.FromArgumentsToBinary(new[] { "3" })));

            Assert.Equal(new[] { "Add:1+2" }, FunctionCallBinaryConvert.FromBinaryToArguments(first.ReturnValueData));
            Assert.Equal(new[] { "Mul:3" }, FunctionCallBinaryConvert.FromBinaryToArguments(second.ReturnValueData));
            Assert.Throws<InvalidOperationException>(
                () => sender.Send(new FunctionCall("Fail", FunctionCallBinaryConvert.FromArgumentsToBinary(new[] { "y" }))));
        }

        [Fact]
        public void AReceiverReadsNoTypeButItsProtocol()
        {
            string title = "Receiver " + Guid.NewGuid();
            IntPtr caller = IntPtr.Zero;
            ManualResetEvent created = new ManualResetEvent(false);
            Thread receiverThread = new Thread(() =>
            {
                new FunctionCallReceiver(title, new Dispatcher());
                // A second window serves as the reply target; its handle is captured for
                // SendMessage, and its handler only reports success.
                caller = new CopyDataMessageReceiver("Caller " + Guid.NewGuid(), (handle, data) => FunctionCallResult.Success).Handle;
                created.Set();
                Application.Run();
            });
            receiverThread.IsBackground = true;
            receiverThread.Start();
            created.WaitOne();

            // Sends a raw serialized object instead of a FunctionCall, going around
            // FunctionCallSender.
            IntPtr result = new CopyDataMessageSender(title).SendMessage(FunctionCallBinaryConvert.FromClassToBinary(new Unexpected()), caller);


            Assert.Equal((IntPtr)FunctionCallResult.UnknownError, result);
            // UnknownError, together with Created still being false, shows the receiver rejected
            // the payload without deserializing the Unexpected type.
            Assert.False(Unexpected.Created);
        }

        [Fact]
        public void FunctionCallToAnUnknownWindowThrows()
        {
            FunctionCallSender sender = new FunctionCallSender("No window " + Guid.NewGuid());

            // Assert.Throws matches the exact type, so the sender must throw a plain Exception and
            // not a subclass.
            Exception thrown = Assert.Throws<Exception>(() => sender.Send(new FunctionCall("Add", new byte[0])));
            Assert.StartsWith("Could not find window", thrown.Message);
        }

        [Fact]
        public void PostedValuesReachMessageReceived()
        {
            List<object> received = new List<object>();
            using (WindowMessaging messaging = new WindowMessaging("Test messages", "Messages " + Guid.NewGuid()))
            {
                messaging.MessageReceived += received.Add;

                messaging.SendMessage(42);
                // 5000000000 is beyond int range, so this checks that a long arrives as a long.
                // The expected array also requires send order and intact non-ASCII text.
                messaging.SendMessage(5000000000L);
                // DoEvents pumps the queued window messages on this thread, which has no message
                // loop of its own.
                Application.DoEvents();
                messaging.SendMessage("Grüße");

                Assert.Equal(new object[] { 42, 5000000000L, "Grüße" }, received.ToArray());

                // The library's own handler, once created by another test, takes the report too.
                List<Exception> reported = new List<Exception>();
                ThreadExceptionEventHandler report = (sender, args) => reported.Add(args.Exception);
                EventHandler subscriber = (sender, args) => reported.Add(((ExceptionEventArgs)args).Exception);
                Application.ThreadException += report;
                EvberenExceptionHandler.UnhandledExceptionThrown += subscriber;
                // A handler that throws. The test accepts a report through either
                // Application.ThreadException or the library's UnhandledExceptionThrown event, and
                // requires at least one report, each carrying this message.
                messaging.MessageReceived += value => { throw new InvalidOperationException("handler failed"); };
                messaging.SendMessage(1);
                Application.DoEvents();
                // Unsubscribing before the asserts keeps these handlers from collecting exceptions
                // raised by later tests.
                Application.ThreadException -= report;
                EvberenExceptionHandler.UnhandledExceptionThrown -= subscriber;
                Assert.NotEmpty(reported);
                Assert.All(reported, exception => Assert.Equal("handler failed", exception.Message));


            }
        }

        [Fact]
        public void BroadcastValuesReachMessageReceived()
        {
            List<object> received = new List<object>();
            using (WindowMessaging messaging = new WindowMessaging("Broadcast " + Guid.NewGuid()))
            {
                messaging.MessageReceived += received.Add;

                messaging.SendMessage(7);
                Application.DoEvents();
                messaging.SendMessage("Achse 1 bereit");

                // 0xffff is the Win32 HWND_BROADCAST value. The one-argument constructor targets
                // all top-level windows rather than a window of its own, and the values still
                // reach MessageReceived.
                Assert.Equal((IntPtr)0xffff, messaging.WindowHandle);
                Assert.Equal(new object[] { 7, "Achse 1 bereit" }, received.ToArray());
            }
        }
    }
}
