/*
 * Checks conversion and comparison helpers through their outputs: a list-view comparer, byte and
 * string packing, controller timestamps and date strings, HTML colors, library display names,
 * version parsing and controller-type mapping. Each expected value is worked by hand, so the
 * asserts spell out the rules these helpers keep.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Evberen.XO.Utility.Comparison;
using Evberen.XO.Utility.Conversion;
using Evberen.XO.Utility.Defines;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class ConversionTests
    {
        private static ListViewItem Item(string text)
        {
            // Column 0 is filler so the comparer, built for column 1, reads the given text.
            return new ListViewItem(new[] { "row", text });
        }

        [Fact]
        public void ListViewItemComparerSortsNumbersAndTextByOrder()
        {
            ListViewItemComparer comparer = new ListViewItemComparer(1, SortOrder.Ascending);

            // Compared as numbers 9 < 10, whereas as text "9" would sort after "10".
            Assert.True(comparer.Compare(Item("9"), Item("10")) < 0);
            Assert.True(comparer.Compare(Item("b"), Item("a")) > 0);
            // "2.0" and "2" give the same number, hence equal.
            Assert.Equal(0, comparer.Compare(Item("2.0"), Item("2")));
            comparer.SortOrder = SortOrder.Descending;
            Assert.True(comparer.Compare(Item("9"), Item("10")) > 0);
            comparer.SortOrder = SortOrder.None;
            Assert.Equal(0, comparer.Compare(Item("9"), Item("10")));
        }

        [Fact]
        public void BitConverterExtensionsRoundTripValuesAndStrings()
        {
            byte[] data = new byte[8];

            BitConverterExtensions.UInt32ToFourBytes(0x12345678, data, 0);
            BitConverterExtensions.UInt32ToTwoBytes(0xABCD, data, 4);
            BitConverterExtensions.Int32ToOneByte(300, data, 6);

            // Little-endian: 0x12345678 becomes 78 56 34 12, 0xABCD becomes CD AB, and 300 keeps
            // only its low byte, 300 - 256 = 44; the last byte is untouched.
            Assert.Equal(new byte[] { 0x78, 0x56, 0x34, 0x12, 0xCD, 0xAB, 44, 0 }, data);
            Assert.Equal(0x12345678u, BitConverterExtensions.FourBytesToUint32(data, 0));
            Assert.Equal(0xABCDu, BitConverterExtensions.TwoBytesToUint32(data, 4));
            Assert.Equal(44u, BitConverterExtensions.OneByteToUint32(data, 6));
            // One character per byte, so the text reads back as the same value; the two- and
            // one-byte readers take the first two or one characters, giving 0x5678 and 0x78.
            string text = BitConverterExtensions.BytesToString(data, 0, 4);
            Assert.Equal(0x12345678u, BitConverterExtensions.FourBytesToUint32(text));
            Assert.Equal(0x5678u, BitConverterExtensions.TwoBytesToUint32(text));
            Assert.Equal(0x78u, BitConverterExtensions.OneByteToUint32(text));

            byte[] bytes = new byte[6];
            BitConverterExtensions.StringToBytes("abcd", bytes, 1, 4);
            Assert.Equal("abcd", BitConverterExtensions.BytesToString(bytes, 1, 4));
            // Without a length the read runs to the end of the array, so the untouched sixth byte
            // shows up as "\0".
            Assert.Equal("abcd\0", BitConverterExtensions.BytesToString(bytes, 1));
            BitConverterExtensions.StringToBytes("ABCD", data, 2);
            Assert.Equal("ABCD", BitConverterExtensions.BytesToString(data, 2, 4));

            BitConverterExtensions.Int32ToFourBytes(-300, data, 0);
            BitConverterExtensions.Int32ToTwoBytes(-2, data, 4);
            // Two's complement: -300 is 0xFFFFFED4, stored D4 FE FF FF, and -2 in two bytes is FE
            // FF; together they overwrite all of bytes 0 to 5.
            Assert.Equal(new byte[] { 0xD4, 0xFE, 0xFF, 0xFF, 0xFE, 0xFF }, data.Take(6));
        }

        [Fact]
        public void ControllerTimestampsConvertBothWays()
        {
            DateTime time = new DateTime(2020, 5, 17, 8, 30, 15);
            // The 900 ms are dropped, so converting back gives the whole-second time.
            long seconds = ControllerTimestamp.GetControllerTimestampFromWindowsTime(time.AddMilliseconds(900));

            Assert.Equal(1589704215L, seconds);
            Assert.Equal(time, ControllerTimestamp.GetTime(seconds));
            Assert.Equal(time, ControllerTimestamp.GetTime(seconds.ToString("X")));
            // A string with an 0x prefix is expected to give DateTime(0).
            Assert.Equal(new DateTime(0), ControllerTimestamp.GetTime("0x3C"));
        }

        [Fact]
        public void ControllerDateStringsParseInGermanAndEnglish()
        {
            // Day and month abbreviations are accepted in German or English; text that is not a
            // date gives DateTime(0).
            Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), ControllerTimestamp.ConvertControllerDateTimeStringToDateTime("Do 4 Mae 2021 05:06:07"));
            Assert.Equal(new DateTime(2021, 10, 4, 5, 6, 7), ControllerTimestamp.ConvertControllerDateTimeStringToDateTime("Mo 4 Okt 2021 05:06:07"));
            Assert.Equal(new DateTime(2021, 3, 4, 5, 6, 7), ControllerTimestamp.ConvertControllerDateTimeStringToDateTime("Th 4 Mar 2021 05:06:07"));
            Assert.Equal(new DateTime(0), ControllerTimestamp.ConvertControllerDateTimeStringToDateTime("no date"));
        }

        [Fact]
        public void HtmlColorsConvertBothWays()
        {
            // Alpha is dropped and the hex digits come out in lower case.
            Assert.Equal("#ff0ac8", HtmlColorConverter.TransformToHtml(Color.FromArgb(128, 255, 10, 200)));
            Assert.Equal(Color.FromArgb(255, 10, 200), HtmlColorConverter.TransformToColor("#FF0AC8"));
            Assert.Equal(Color.Red, HtmlColorConverter.TransformToColor("Red"));
            // Too short or non-hex input falls back to Gray instead of throwing.
            Assert.Equal(Color.Gray, HtmlColorConverter.TransformToColor("#12"));
            Assert.Equal(Color.Gray, HtmlColorConverter.TransformToColor("#zz0000"));
        }

        [Fact]
        public void LibraryDisplayNamesConvertBothWays()
        {
            string name = LibraryDisplayNameConverter.BuildDisplayName("Motion, Axis", "Vend", "1.2");
            LibraryDisplayNameConverter.LibraryIdentificationParts parts = LibraryDisplayNameConverter.ExtractFromDisplayName("Lib, 1.2.3 (Vend Inc)");

            // A comma inside the title is kept; the form is "title, version (vendor)", and a null
            // version is written as "*".
            Assert.Equal("Motion, Axis, 1.2 (Vend)", name);
            Assert.Equal("Lib", parts.Title);
            Assert.Equal("Vend Inc", parts.Vendor);
            Assert.Equal(new Version(1, 2, 3), parts.Version);
            Assert.Equal("Lib, 1.2.3 (Vend Inc)", LibraryDisplayNameConverter.BuildDisplayName(parts));
            Assert.Equal("Lib, * (Vend)", LibraryDisplayNameConverter.BuildDisplayName("Lib", "Vend", null));
            // Without the comma before the version the name cannot be split and
            // ArgumentOutOfRangeException is thrown.
            Assert.Throws<ArgumentOutOfRangeException>(() => LibraryDisplayNameConverter.ExtractFromDisplayName("Lib 1.2 (Vend)"));
        }

        [Fact]
        public void VersionReaderParsesComparesAndFormats()
        {
            // Surrounding spaces and the trailing build stamp are dropped; the T prefix marks a
            // test version and stays in ToString, and the missing fourth part reads as 0.
            VersionReader firmware = new VersionReader(" T02.11.20.2008-03-14T09.51.52 ");
            VersionReader dotted = VersionReader.Parse("2.11.20.7");

            Assert.True(firmware.IsEvberenFormat);
            Assert.True(firmware.IsTestVersion);
            Assert.Equal("T02.11.20", firmware.ToString());
            Assert.Equal(new Version(2, 11, 20, 0), firmware.Version);
            Assert.Equal("2.11.20.7", dotted.ToString());
            Assert.True(dotted > firmware);
            Assert.True(new VersionReader(2, 11, 20) == firmware);
            Assert.True(firmware.IsCompatible(new VersionReader(1, 99, 99)));
            Assert.False(firmware.IsCompatible(new VersionReader(3, 0, 0)));
            Assert.True(firmware.IsGuilty());
            Assert.False(new VersionReader(100, 0, 0) { IsEvberenFormat = true }.IsGuilty());
            // More than four parts, a non-numeric part, or a two-part string given to Compare are
            // rejected.
            Assert.Throws<FormatException>(() => new VersionReader("1.2.3.4.5"));
            Assert.Throws<FormatException>(() => new VersionReader("V1.x"));
            Assert.Throws<ArgumentException>(() => firmware.Compare("2.11"));
            Assert.Equal(new Version(2, 11, 0, 0), new VersionReader(new Version(2, 11)).Version);
#pragma warning disable 618
            // The three leading parts 02, 26 and 21 are joined to 022621, read as 22621.
            Assert.Equal(22621, VersionReader.ParseFirmwareVersionToInt("02.26.21.Evberen-20060203-11.65.09"));
#pragma warning restore 618

        }

        [Fact]
        public void VersionReaderDescribesTheRunningProgram()
        {
            // The expected values are read from the assembly and the running application, so the
            // test holds for any build.
            string copyright = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(typeof(VersionReader).Assembly, typeof(AssemblyCopyrightAttribute))).Copyright;

            Assert.False(string.IsNullOrEmpty(copyright));
            Assert.Equal(copyright, VersionReader.GetCopyright());
            string[] parts = Application.ProductVersion.Split('.');

            // The first three parts of ProductVersion are padded to two digits after V, so 3.1.12
            // gives V03.01.12.
            Assert.Equal("V" + parts[0].PadLeft(2, '0') + "." + parts[1].PadLeft(2, '0') + "." + parts[2].PadLeft(2, '0'), VersionReader.GetEvberenVersion());
            Assert.Equal(System.IO.File.GetLastWriteTime(Application.ExecutablePath), VersionReader.GetBuildDate());
            Assert.Equal("Product name: " + Application.ProductName + "\nVersion: " + Application.ProductVersion + "\nBuild: " + VersionReader.GetBuildDate2String() + "\n\n" + copyright, VersionReader.GetAll());
        }

        [Fact]
        public void HardwareMapsControllerTypes()
        {
            // Mixed-case and decorated model names each map to one enum value; null gives None.
            Assert.Equal(Hardware.ControllerTargetTypes.C400600, Hardware.ParseControllerType("PacDrive C-400 / x"));
            Assert.Equal(Hardware.ControllerTargetTypes.C600, Hardware.ParseControllerType("c600", true));
            Assert.Equal(Hardware.ControllerTargetTypes.LMCx00C, Hardware.ParseControllerType("LMC300C"));
            Assert.Equal(Hardware.ControllerTargetTypes.LMCx01C, Hardware.ParseControllerType("LMC100C"));
            Assert.Equal(Hardware.ControllerTargetTypes.LMC058_M258, Hardware.ParseControllerType("LMC058"));
            Assert.Equal(Hardware.ControllerTargetTypes.LMCxx8, Hardware.ParseControllerType("LMC078"));
            Assert.Equal(Hardware.ControllerTargetTypes.M241_251, Hardware.ParseControllerType("TM251MESE"));
            Assert.Equal(Hardware.ControllerTargetTypes.None, Hardware.ParseControllerType(null));
            Assert.Equal("c400", Hardware.GetControllerTypeString("PacDrive C-400 / x"));
            Assert.Equal("PacDrive C400 / C600", Hardware.GetLongControllerTypeName(Hardware.ControllerTargetTypes.C400600));
            Assert.Equal("PacDrive MAx-4", Hardware.GetLongControllerTypeName(Hardware.ParseControllerType("max 4")));
            // The text is compared without regard to case and the first argument decides: 4102
            // matches, 4096 with the same text gives None, and null text throws
            // ArgumentNullException.
            Assert.Equal(Hardware.ControllerTargetTypes.LMCxx8, Hardware.ParseCoDeSysV3ControllerType(4102, "101A 009d", "1.0"));
            Assert.Equal(Hardware.ControllerTargetTypes.None, Hardware.ParseCoDeSysV3ControllerType(4096, "101a 009D", "1.0"));
            Assert.Throws<ArgumentNullException>(() => Hardware.ParseCoDeSysV3ControllerType(4096, null, "1.0"));
        }
    }
}
