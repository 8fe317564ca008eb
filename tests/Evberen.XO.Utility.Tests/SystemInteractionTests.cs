/*
 * Checks the byte conversions for function calls, the serialization binder that matches types by
 * name alone, and the process and window helpers. Each test round-trips data or handles through
 * the helpers and then checks how bad or unknown input is refused.
 */
using System;
using System.IO;
using Evberen.XO.Utility.SystemInteraction;
using Evberen.XO.Utility.SystemInteraction.FunctionCalls.Conversion;
using Evberen.XO.Utility.SystemInteraction.Serialization;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    /// <summary>
    /// Public fields and the Serializable attribute let the binary conversions carry this type, and
    /// the decoded copy is compared field by field.
    /// </summary>
    [Serializable]
    public class Payload
    {
        public string Name;
        public int[] Values;
    }

    public class SystemInteractionTests
    {
        [Fact]
        public void ArgumentsAndObjectsRoundTripThroughBytes()
        {
            byte[] arguments = FunctionCallBinaryConvert.FromArgumentsToBinary(new[] { "a", "b c" });
            byte[] payload = FunctionCallBinaryConvert.FromClassToBinary(new Payload { Name = "axis", Values = new[] { 1, 2 } });

            Assert.Equal(new[] { "a", "b c" }, FunctionCallBinaryConvert.FromBinaryToArguments(arguments));
            Payload copy = (Payload)FunctionCallBinaryConvert.FromBinaryToClass(payload);
            Assert.Equal("axis", copy.Name);
            Assert.Equal(new[] { 1, 2 }, copy.Values);
            Assert.Throws<ArgumentNullException>(() => FunctionCallBinaryConvert.FromBinaryToClass(null));
            // Both encodings end in the same final byte, 11, whatever they contain.
            Assert.Equal(11, arguments[arguments.Length - 1]);
            Assert.Equal(11, payload[payload.Length - 1]);
            // Object bytes given to the argument decoder raise SerializationException instead of
            // yielding a string array.
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => FunctionCallBinaryConvert.FromBinaryToArguments(payload));


        }

        [Fact]
        public void TypesAreBoundByNameWhateverTheAssemblyVersion()
        {
            VersionIndependentSerializationBinder binder = new VersionIndependentSerializationBinder();

            // A version that matches nothing loaded still binds, while an unknown type gives null
            // rather than an exception.
            Assert.Equal(typeof(Payload), binder.BindToType("Evberen.XO.Utility.Tests, Version=9.9.9.9, Culture=neutral, PublicKeyToken=null", typeof(Payload).FullName));
            Assert.Equal(typeof(string), binder.BindToType("mscorlib, Version=1.0.0.0", "System.String"));
            Assert.Null(binder.BindToType("Other", "No.Such.Type"));

            MemoryStream stream = new MemoryStream();
            new VersionIndependentBinaryFormatter().Serialize(stream, new Payload { Name = "x" });
            // Rewinding is needed because Serialize leaves the position at the end of the written
            // data.
            stream.Position = 0;
            Assert.Equal("x", ((Payload)new VersionIndependentBinaryFormatter().Deserialize(stream)).Name);
        }

        [Fact]
        public void TheProcessAndItsMainWindowAreReported()
        {
            IntPtr handle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;

            Assert.Equal(handle, ApplicationExtensions.MainWindow.Handle);
            // GetWindow wraps the handle as given, so 42 need not name a real window.
            Assert.Equal((IntPtr)42, ApplicationExtensions.GetWindow((IntPtr)42).Handle);
            // Mono names every other process after its runtime binary, so no other instance of
            // this program is seen here.
            Assert.Null(Process.RunningInstance());
        }
    }
}
