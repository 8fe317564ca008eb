/*
 * Checks the INI-style readers and writers on small files written to a per-test temporary
 * directory. Covered are the in-memory readers for bracketed and hash-sectioned files, a stream
 * reader for enum texts, the profile-API wrapper that reads and writes the file itself, an
 * object-definition reader, and a version parser that reads the first section. Each test writes
 * its input with Write, builds the reader on that path and asserts the lookups. Dispose removes
 * the directory, so no test sees another's files.
 */
using System;
using System.IO;
using System.Text;
using Evberen.XO.Utility.Files;
using Evberen.XO.Utility.Files.Ini;
using Evberen.XO.Utility.Versioning;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class IniTests : IDisposable
    {
        private readonly string directory = FileHelper.GetTempDirectory();

        public void Dispose()
        {
            FileHelper.DeleteDirectory(directory);
        }

        /// <summary>
        /// Returns the full path so it can be handed to a reader; an existing file of the same name
        /// is overwritten.
        /// </summary>
        private string Write(string name, string content)
        {
            string path = Path.Combine(directory, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void IniHashReadsSectionsKeysAndTypedValues()
        {
            // The input mixes a key with spaces around '=', a value that itself contains '=', a
            // commented key and the word yes, to cover trimming, splitting at the first '=' and
            // skipping comments.
            string path = Write("a.ini", "[General]\nPort = 12\nEnabled=yes\nName=a=b\n;Port=99\n[Other]\nOn=1\n");

            IniHash ini = new IniHash(path);

            // Section names come back upper-cased and bracketed, while lookups by section and key
            // ignore case.
            Assert.Equal(new[] { "[GENERAL]", "[OTHER]" }, ini.GetSectionNames());
            Assert.True(ini.SectionExists("general"));
            Assert.Equal("a=b", ini.ReadValue("general", "NAME"));
            Assert.Equal(12, ini.ReadValue2Int("General", "Port", -1));
            // A value that does not parse as an integer falls back to the default, so a=b gives
            // -1.
            Assert.Equal(-1, ini.ReadValue2Int("General", "Name", -1));
            Assert.True(ini.ReadValue2Bool("General", "Enabled", false));
            // The value 1 reads as false while yes reads as true, and a missing key returns the
            // given default.
            Assert.False(ini.ReadValue2Bool("Other", "On", true));
            Assert.True(ini.ReadValue2Bool("Other", "Missing", true));
            Assert.Null(ini.ReadValue("Other", "Missing"));
        }

        [Fact]
        public void AvIniReadsEnumTextsFromStream()
        {
            // Keys follow Text<number>.<language>; the reader is built for German, so GetEnum
            // picks that language's text for the number.
            MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes("[Mode]\nText2.German=Automatik\nText2.English=Automatic\n"));

            AvIni ini = new AvIni(stream, "German");

            Assert.Equal("Automatik", ini.GetEnum("Mode", 2));
            Assert.Null(ini.GetEnum("Mode", 3));

        }

        [Fact]
        public void GsdHashReadsHashSectionsAndUnquotesValues()
        {
            // A line starting with # opens a section; outer quotes are stripped while inner ones
            // stay, and a lone quote is returned as it is.
            string path = Write("a.gsd", "#Profibus_DP\nVendor_Name = \"Evberen \"x\"\"\n;Ident=1\nIdent_Number=0x0815\nQuote=\"\n");

            GsdHash gsd = new GsdHash(path);

            Assert.Equal("Evberen \"x\"", gsd.ReadValue("PROFIBUS_DP", "Vendor_Name"));
            Assert.Equal("0x0815", gsd.ReadValue("Profibus_DP", "ident_number"));
            // The line starting with a semicolon is a comment, so Ident stays undefined.
            Assert.Null(gsd.ReadValue("Profibus_DP", "Ident"));
            Assert.Equal("\"", gsd.ReadValue("Profibus_DP", "Quote"));
        }

        [Fact]
        public void IniFileWritesReadsAndDeletesThroughTheProfileApi()
        {
            string path = Path.Combine(directory, "new.ini");
            // The file does not exist yet, so the first write creates it.
            IniFile ini = new IniFile(path);

            ini.WriteValue("Main", "Key", "Value");
            // MAIN writes into the existing Main section rather than adding a second one, as the
            // section list below shows.
            ini.WriteValue("MAIN", "other", "2");
            ini.WriteValue("Second", "Long", new string('x', 600));

            Assert.True(File.Exists(path));
            Assert.Equal("Value", ini.ReadValue("main", "KEY"));
            Assert.Equal(new string('x', 600), ini.ReadValue("Second", "Long"));
            Assert.Equal(new[] { "Main", "Second" }, ini.GetSectionNames());
            // Values of 600, 5000 and 70000 characters check that reads return long values
            // complete.
            ini.WriteValue("Second", "Huge", new string('y', 70000));
            ini.WriteValue("Second", "Big", new string('z', 5000));
            Assert.Equal(new string('y', 70000), ini.ReadValue("Second", "Huge"));
            Assert.Equal(new string('z', 5000), ini.ReadValue("Second", "Big"));
            // Two section headers plus five keys make seven lines, so no blank lines separate the
            // sections.
            Assert.Equal(7, File.ReadAllLines(path).Length);

            // Writing a null value removes the key, and a missing key read through this class
            // gives an empty string, not null.
            ini.WriteValue("Main", "Key", null);
            Assert.Equal("", ini.ReadValue("Main", "Key"));
            Assert.Equal("2", ini.ReadValue("Main", "Other"));

            // A null key removes the whole section.
            ini.WriteValue("Second", null, null);
            Assert.Equal(new[] { "Main" }, ini.GetSectionNames());
        }

        [Fact]
        public void IniFileListsManySectionNamesAndReadsWholeSections()
        {
            StringBuilder content = new StringBuilder();
            // 150 sections make a long name list, which must arrive complete and in file order.
            for (int i = 0; i < 150; i++)
            {
                content.Append("[Section number ").Append(i).Append("]\r\nKey=").Append(i).Append("\r\n");
            }
            string path = Write("many.ini", content.ToString());
            IniFile ini = new IniFile(path);

            string[] names = ini.GetSectionNames();

            Assert.Equal(150, names.Length);
            Assert.Equal("Section number 149", names[149]);
            byte[] buffer = new byte[64];
            // The raw call returns the section as key=value entries each ended by a NUL, and
            // section names match regardless of case.
            int length = IniFile.GetPrivateProfileSection("section number 7", buffer, buffer.Length, path);
            Assert.Equal("Key=7\0", Encoding.ASCII.GetString(buffer, 0, length));
        }

        [Fact]
        public void IniFileReplacesAndReadsWholeSections()
        {
            // The blank line between sections checks that replacing A leaves B intact.
            string path = Write("sections.ini", "[A]\nx=1\n\n[B]\ny=2\n");
            IniFile ini = new IniFile(path);

            // Entries are separated by CRLF; the existing x is replaced and z is added.
            ini.WriteSection("A", "x=3\r\nz=4");

            Assert.Equal("3", ini.ReadValue("A", "x"));
            Assert.Equal("4", ini.ReadValue("A", "z"));
            Assert.Equal("2", ini.ReadValue("B", "y"));
            // A missing section reads as null, unlike a missing key read through ReadValue.
            Assert.Null(ini.ReadSection("C"));
            Assert.Contains("y=2", ini.ReadSection("b"));
        }

        [Fact]
        public void IniHashWriteValueUpdatesMemoryAndFile()
        {
            string path = Write("hash.ini", "[General]\nPort=1\n");
            IniHash ini = new IniHash(path);

            ini.WriteValue("General", "Port", "5");

            Assert.Equal("5", ini.ReadValue("General", "Port"));
            // A second reader built from the same path shows that the write reached the file as
            // well as the loaded table.
            Assert.Equal("5", new IniHash(path).ReadValue("General", "Port"));
        }

        [Fact]
        public void OvIniFindsObjectsByTypeCodeAndChecksParentPaths()
        {
            // Objects are listed by Count and NameN keys; each Object section holds a type code, a
            // parent, config flags and text, and ObjectPar sections hold parameters named
            // Object.Parameter.
            string path = Write("ov.ini",
                "[Objects]\nCount=2\nName1=Axis\nName2=Cam\n" +
                "[Object Axis]\nTypeCode=16#A1000000\nParent=none\nConfig.Enable=yes\nConfig.AutoCreate=true\nText.English=Axis object\n" +
                "[Object Cam]\nTypeCode=16#B2000000\nParent=Axis\nConfig.Enable=no\nConfig.AutoCreate=yes\n" +
                "[ObjectPar Axis.Speed]\nMin=3\nDefault=10\n");

            OvIni ini = new OvIni(path);

            // The short code a1 finds Axis, whose type code is 16#A1000000, while c3 matches no
            // object.
            Assert.Equal("Axis", ini.GetObjectId("a1"));
            Assert.Null(ini.GetObjectId("c3"));
            Assert.Equal("Axis object", ini.GetText("Axis"));
            Assert.Equal("10", ini.GetDefaultParameter("Axis", "Speed"));
            // Axis has Config.Enable yes and Cam has no, so only Axis is creatable.
            Assert.True(ini.IsCreatable("Axis"));
            Assert.False(ini.IsCreatable("Cam"));
            // A path is possible only when each object's Parent matches the segment before it, so
            // Cam needs Axis above it and Axis, with Parent none, can start the path.
            Assert.True(ini.NameIdPathIsPossible("/Axis/Cam"));
            Assert.False(ini.NameIdPathIsPossible("/Cam"));
            // Children of /Axis with AutoCreate set are returned, here Cam; an empty object list
            // gives an empty result, not null.
            Assert.Equal(new object[] { "Cam" }, ini.GetAutoCreateObjectIds("/Axis").ToArray());
            Assert.Empty(new OvIni(Write("empty.ini", "[Objects]\nCount=0\n")).GetAutoCreateObjectIds("/Axis"));

        }

        [Fact]
        public void CoDeSysVersionReadsTheFirstSectionOfAnIniFile()
        {
            // Only the first section is read, so the Version under Other is ignored; V, the
            // version, the type and the number give V3.5 SP16 Patch 2 RC3.
            string path = Write("version.ini", "[VersionControl]\nVersion=3.5 SP16 Patch 2\nType=RC\nNumber=3\n[Other]\nVersion=1.0\n");

            SoftwareVersion version = CoDeSysVersion.FromIniFile(path);

            Assert.Equal("V3.5 SP16 Patch 2 RC3", version.DisplayVersionName);
            // This file has a lowercase type and no number, which the parser rejects with a
            // FormatException.
            string bad = Write("bad.ini", "[VersionControl]\nVersion=3.5\nType=rc\n");
            Assert.Throws<FormatException>(() => CoDeSysVersion.FromIniFile(bad));
        }
    }
}
