/*
 * Tests the INI settings file, the licence file reader and writer, the encryption helper and the
 * registration check. Each file-based test works in its own temporary folder named with a new
 * GUID, so no two runs share a file.
 */
using System;
using System.IO;
using Xunit;

namespace VELROLIO.Utils.Tests
{
    public class SettingsAndLicenceTests
    {
        /// <summary>
        /// The folder is only named here, not created; the constructors and readers under test must
        /// create it.
        /// </summary>
        private static string NewFolder() => Path.Combine(Path.GetTempPath(), "velrolio-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void INIUtil_MakesTheFileAndReadsBackWhatWasSet()
        {
            string path = Path.Combine(NewFolder(), "sub", "config.ini");
            INIUtil ini = new INIUtil(path);
            // The constructor alone must create the missing nested folders and an empty file.
            Assert.True(File.Exists(path));
            ini.SetValue("Beam", "Round", "5");
            ini.SetValue("Floor", "Round", "10");
            ini.SetValue("Beam", "Round", "25");

            INIUtil again = new INIUtil(path);
            Assert.Equal("25", again.GetValue("Beam", "Round"));
            Assert.Equal("10", again.GetValue("Floor", "Round"));
            // A key that was never set reads back as an empty string, not null.
            Assert.Equal("", again.GetValue("Beam", "Missing"));
        }

        [Fact]
        public void ReadLience_SplitsOnlyTextOfTheKnownLengths()
        {
            // lienceFile is a static field, so the test points it at a fresh path; reading a
            // missing file creates it and yields four empty parts.
            RegistFileHelper.lienceFile = Path.Combine(NewFolder(), "Lience.key");
            Assert.Equal(("", "", "", ""), RegistFileHelper.ReadLience());
            Assert.True(File.Exists(RegistFileHelper.lienceFile));

            // The parts are 96, 80, 32 and 32 characters long: 96 characters give only the first
            // part, all 240 give all four, and 97 fit no known length and give nothing.
            string code = new string('c', 96), key = new string('k', 80), created = new string('s', 32), due = new string('d', 32);
            RegistFileHelper.WriteLience(code);
            Assert.Equal((code, "", "", ""), RegistFileHelper.ReadLience());
            RegistFileHelper.WriteLience(code + key + created + due);
            Assert.Equal((code, key, created, due), RegistFileHelper.ReadLience());
            RegistFileHelper.WriteLience(code + "x");
            Assert.Equal(("", "", "", ""), RegistFileHelper.ReadLience());
        }

        [Fact]
        public void EncryptionHelper_GivesBase64AndNothingForTextItCannotDecrypt()
        {
            EncryptionHelper helper = new EncryptionHelper();
            // The cipher text must decode from Base64 to a whole number of 16-byte blocks.
            Assert.Equal(0, Convert.FromBase64String(helper.EncryptString("abc")).Length % 16);
            Assert.Equal("", helper.DecryptString("not a cipher text"));
            Assert.Equal("zhRzz4DGs/2o49/ABq3DFQ==", helper.GetMD5String("abc"));
        }

        [Fact]
        public void CheckRegist_RefusesAnEmptyKeySilently()
        {
            // An empty second part is refused with an empty message.
            Assert.Equal((false, ""), Register.CheckRegist((new string('c', 96), "", "", "")));
        }
    }
}
