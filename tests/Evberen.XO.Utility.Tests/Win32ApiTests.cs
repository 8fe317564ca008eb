/*
 * Exercises native wrappers: the common-controls version, clipboard clearing, compiled-help calls
 * and Authenticode trust checks. Each test instance gets its own temporary directory, which
 * Dispose deletes afterwards. Run starts an external tool in that directory and fails the test
 * with the tool's error output if it exits non-zero; the signature test uses it to build a test CA
 * and a signed copy of an assembly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Evberen.XO.Utility.Files;
using Evberen.XO.Utility.Help;
using Evberen.XO.Utility.VerifySignature;
using Evberen.XO.Utility.Win32Api;
using Xunit;

namespace Evberen.XO.Utility.Tests
{
    public class Win32ApiTests : IDisposable
    {
        private readonly string directory = FileHelper.GetTempDirectory();

        public void Dispose()
        {
            FileHelper.DeleteDirectory(directory);
        }

        private string Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments);
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.WorkingDirectory = directory;
            using (Process process = Process.Start(start))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot block
                // the child while the test waits on it.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, program + " " + arguments + ": " + error);
            }
            return directory;
        }

        [Fact]
        public void ComctlMajorVersionIsReported()
        {
            Assert.Equal(6, APIsComctl32.GetMajorVersion());
        }

        [Fact]
        public void ClearClipboardEmptiesTheClipboard()
        {
            Clipboard.SetText("to be cleared");

            // With a zero owner the call succeeds, and the text set above is gone.
            Assert.True(APIsClipboard.ClearClipboard(IntPtr.Zero));
            Assert.False(Clipboard.ContainsText());
        }

        [Fact]
        public void ChmHelpCallsReachTheHelpApi()
        {
            string chm = Path.Combine(directory, "help.chm");
            // Only the first file starts with the ITSF header bytes, though both use the .chm
            // extension.
            File.WriteAllBytes(chm, new byte[] { (byte)'I', (byte)'T', (byte)'S', (byte)'F', 3, 0, 0, 0 });
            string notChm = Path.Combine(directory, "other.chm");
            File.WriteAllText(notChm, "plain text");

            ChmHelp help = new ChmHelp(chm);
            ChmHelp other = new ChmHelp(notChm);

            Assert.NotEqual(0, help.ShowContentPage());
            Assert.NotEqual(0, help.ShowTopic("intro.htm"));
            Assert.NotEqual(0, help.ShowTopic(17));
            Assert.NotEqual(0, help.ShowSearchPage());
            Assert.NotEqual(0, help.ShowIndex("axis"));
            // Constructing over the plain-text file succeeds, since only a missing file throws,
            // but its calls return 0.
            Assert.Equal(0, other.ShowContentPage());
            // A backslash-joined path to the same file also works.
            Assert.NotEqual(0, new ChmHelp(directory + "\\help.chm").ShowContentPage());
            Assert.Equal(0, other.ShowTopic(17));
            Assert.Throws<FileNotFoundException>(() => new ChmHelp(Path.Combine(directory, "missing.chm")));
        }

        [Fact]
        public void OnlyAFileSignedByATrustedAuthorityHasATrustedSignature()
        {
            string unsigned = Path.Combine(directory, "unsigned.dll");
            File.Copy(typeof(APIsComctl32).Assembly.Location, unsigned);
            // Marks the signing certificate as a non-CA leaf limited to code signing.
            File.WriteAllText(Path.Combine(directory, "ext.cnf"), "basicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature\nextendedKeyUsage=codeSigning\n");
            // Makes a self-signed CA, then a signer key and request that the CA signs with those
            // extensions, and finally signs the copied assembly with it.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 30 -subj /CN=TestCA -addext basicConstraints=critical,CA:TRUE -addext keyUsage=critical,keyCertSign");
            Run("openssl", "req -newkey rsa:2048 -nodes -keyout signer.key -out signer.csr -subj /CN=TestSigner");
            Run("openssl", "x509 -req -in signer.csr -CA ca.crt -CAkey ca.key -CAcreateserial -out signer.crt -days 30 -extfile ext.cnf");
            Run("osslsigncode", "sign -certs signer.crt -key signer.key -in unsigned.dll -out signed.dll");
            string signed = Path.Combine(directory, "signed.dll");

            // Saved so the finally block can restore the caller's setting.
            string previous = Environment.GetEnvironmentVariable("EVBEREN_WINTRUST_CAFILE");
            try
            {
                Environment.SetEnvironmentVariable("EVBEREN_WINTRUST_CAFILE", Path.Combine(directory, "ca.crt"));
                Assert.True(VerifySignedFile.HasTrustedSignature(signed));
                Assert.False(VerifySignedFile.HasTrustedSignature(unsigned));

                // With the variable cleared the same signed file is untrusted, so its trust came
                // only from that CA file.
                Environment.SetEnvironmentVariable("EVBEREN_WINTRUST_CAFILE", null);
                Assert.False(VerifySignedFile.HasTrustedSignature(signed));
            }
            finally
            {
                Environment.SetEnvironmentVariable("EVBEREN_WINTRUST_CAFILE", previous);
            }
        }
    }
}
