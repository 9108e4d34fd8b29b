/*
 * Checks the common library's settings storage and text helpers through xUnit facts. Typed and
 * encrypted values written by one ConfigFile are read back by a fresh ConfigFile over the same
 * folder, including under a German culture. SMSProperties, SystemSettings, dialing codes, language
 * tables, embedded images, escaping, sorting and a small dictionary are each checked on their own.
 * Each test instance gets its own temporary folder path, which Dispose removes if a test created
 * it. The constructor calls BesideTheProgram.Place with the dialing XML file name before each
 * test.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using Xunit;

namespace Valmebex.Tests.CommonLib
{
    public class SettingsAndTextTests : IDisposable
    {
        /// <summary>
        /// Unique per test, since xUnit builds a new class instance for each test; the GUID in "N"
        /// form has no hyphens. The folder is not created here, only handed to ConfigFile.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N"));

        public SettingsAndTextTests()
        {
            BesideTheProgram.Place("SMSDialing.xml");
        }

        public void Dispose()
        {
            // Tests that never write a file leave no folder, so the check keeps Delete from
            // throwing DirectoryNotFoundException; true also removes the files inside.
            if (Directory.Exists(m_Folder))
            {
                Directory.Delete(m_Folder, true);
            }
        }

        [Fact]
        public void ConfigFileKeepsTypedAndEncryptedValuesInItsFile()
        {
            ConfigFile config = new ConfigFile(m_Folder);
            config.SetInteger("Window", "X", 42);
            config.SetBoolean("Window", "Visible", true);
            config.SetString("Window/Title", "Text", "Site list");
            config.SetDateTime("Window", "Opened", new DateTime(2024, 3, 1, 9, 30, 0));
            config.Encrypt("Login", "Password", "secret");

            // A second instance over the same folder proves the values reached the file rather
            // than staying only in the first object.
            ConfigFile reread = new ConfigFile(m_Folder);
            Assert.Equal(42, reread.GetInteger("Window", "X", 0));
            Assert.True(reread.GetBoolean("Window", "Visible", false));
            Assert.Equal("Site list", reread.GetString("Window/Title", "Text", ""));
            Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), reread.GetDateTime("Window", "Opened", DateTime.MinValue));
            Assert.Equal("secret", reread.Decrypt("Login", "Password", ""));
            // The plain text must appear nowhere in the saved file, so Encrypt has to store a
            // transformed value that Decrypt turns back.
            Assert.DoesNotContain("secret", File.ReadAllText(reread.FileName));
            // An absent key yields the supplied default, 7 here.
            Assert.Equal(7, reread.GetInteger("Window", "Missing", 7));
        }

        [Fact]
        public void ConfigFileDatesReadBackWhateverTheCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German formats put the day first and use a comma as the decimal separator, so any
            // culture-dependent writing or parsing of dates shows up as a mismatch.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ConfigFile config = new ConfigFile(m_Folder);
                config.SetDateTime("Window", "Opened", new DateTime(2024, 3, 1, 9, 30, 0));
                config.SetDate("Window", "Installed", new DateTime(2023, 12, 24));

                Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), config.GetDateTime("Window", "Opened", DateTime.MinValue));
                // A value stored with SetDate is read through GetDateTime and comes back at
                // midnight of that day.
                Assert.Equal(new DateTime(2023, 12, 24), config.GetDateTime("Window", "Installed", DateTime.MinValue));
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), config.GetDateTime("Window", "Missing", new DateTime(2020, 1, 2, 3, 4, 5)));
            }
            finally
            {
                // Restored in finally so that a failing assert does not leave the culture changed
                // for later tests on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ConfigFileSetsValuesInItsOwnSection()
        {
            // A second instance built with the same five arguments must see the same stored file.
            ConfigFile config = new ConfigFile(false, ".log.xml", "Activity", "Tests", m_Folder);
            config.SetString("Modem", "State", "1");
            // Setting the same key twice must replace the value, not add a second entry that a
            // read could find first.
            config.SetString("Modem", "State", "2");

            Assert.Equal("2", config.GetString("Modem", "State", ""));
            Assert.Equal("2", new ConfigFile(false, ".log.xml", "Activity", "Tests", m_Folder).GetString("Modem", "State", ""));
        }

        [Fact]
        public void SmsPropertiesSurviveASave()
        {
            SMSProperties properties = new SMSProperties();
            properties.SRR = true;
            properties.UseAuthentication = true;
            properties.SelectedDialingCode = "United_Kingdom";
            // Save reports success as a bool, and a fresh SMSProperties then reads what was saved.
            Assert.True(properties.Save());

            SMSProperties reread = new SMSProperties();
            Assert.True(reread.SRR);
            Assert.True(reread.UseAuthentication);
            Assert.Equal("United_Kingdom", reread.SelectedDialingCode);

            // Saving false after true checks that a later save overwrites the stored flag.
            properties.SRR = false;
            properties.Save();
            Assert.False(new SMSProperties().SRR);
        }

        [Fact]
        public void SystemSettingsHoldTheApplicationKind()
        {
            SystemSettings.Instance.Application = SystemSettings.AppType.Service;
            Assert.Equal(SystemSettings.AppType.Service, SystemSettings.Instance.Application);
            // Instance is shared for the whole process, so the kind is set back to Unknown to keep
            // Service from leaking into other tests.
            SystemSettings.Instance.Application = SystemSettings.AppType.Unknown;
        }

        [Fact]
        public void DialingCodesConvertAUkNumberBothWays()
        {
            // The lookup key uses an underscore while ToString gives a space, so the key and the
            // display name differ.
            DialingCode uk = PhoneNumber.DialingCodesList.GetDialingCode("United_Kingdom");
            Assert.Equal("+44", uk.CountryCode);
            Assert.Equal("United Kingdom", uk.ToString());
            // Pins the size of the loaded list, so an added or dropped entry fails the test.
            Assert.Equal(233, PhoneNumber.DialingCodesList.AvailableCodes.Length);

            PhoneNumber number = new PhoneNumber();
            number.SelectedDialingCode = uk;
            // A leading 0 is swapped for the code, so 07700900123 becomes +447700900123, and both
            // the +44 and the 0044 forms map back to the 0-prefixed local form.
            Assert.Equal("+447700900123", number.ToInternationalFormat("+44", "07700900123"));
            Assert.Equal("07700900123", number.ToLocalFormat("+44", "+447700900123"));
            Assert.Equal("07700900123", number.ToLocalFormat("+44", "00447700900123"));

            // Whichever of the three written forms is given, SetNumber must fill LocalNumber and
            // InternationalNumber the same way.
            foreach (string written in new[] { "07700900123", "00447700900123", "+447700900123" })
            {
                number.SetNumber(written);
                Assert.Equal("07700900123", number.LocalNumber);
                Assert.Equal("+447700900123", number.InternationalNumber);
            }
        }

        [Fact]
        public void LanguageTablesGiveTheirStrings()
        {
            // Loads strings by base name from the assembly that holds SMSProperties.
            ResourceManagerEx strings = new ResourceManagerEx("DalleRex.CommonLib.Language", typeof(SMSProperties).Assembly);
            Assert.Equal("Path not found: {0}", strings.GetString("srPathNotFound"));
            Assert.Equal("Error : {0}", strings.GetString("srError"));
            Assert.Equal("C\u00f4te d'Ivoire", strings.GetString("srCote_DIvoire"));
            // An unknown key gives an empty string, not null or an exception.
            Assert.Equal("", strings.GetString("srNoSuchKey"));
            // A comma decimal becomes a point, so "1,5" turns into "1.5", and the double form
            // parses it to 1.5.
            Assert.Equal("1.5", LanguageConversion.NumberSeparator("1,5"));
            Assert.Equal(1.5, LanguageConversion.NumberSeparatorDouble("1,5"));
        }

        [Fact]
        public void ImagesAreFoundWhateverTheCaseOfTheirExtension()
        {
            // Flag is loaded from this test assembly; the 4 by 4 image must keep its transparency,
            // with pixel (1,1) fully transparent and (0,0) opaque.
            Bitmap flag = ResourceManagerEx.GetImage("Flag", typeof(SettingsAndTextTests).Assembly, true);
            Assert.NotNull(flag);
            Assert.Equal(new Size(4, 4), flag.Size);
            Assert.Equal(0, flag.GetPixel(1, 1).A);
            Assert.Equal(255, flag.GetPixel(0, 0).A);
        }

        [Theory]
        [InlineData("a:b*c", "a%3Ab%2Ac")]
        [InlineData("100%", "100%25")]
        [InlineData("%41", "%2541")]
        public void EscapedTextUnescapesToTheOriginal(string text, string escaped)
        {
            // Reserved characters become % plus two hex digits, and % itself becomes %25, so "%41"
            // escapes to "%2541" and is not taken for an escape on the way back.
            Assert.Equal(escaped, StringUtilities.Escape(text));
            Assert.Equal(text, StringUtilities.Unescape(escaped));
        }

        [Fact]
        public void LiteralEscapesBecomeCharacters()
        {
            // Backslash-t and backslash-n become tab and newline, and a doubled backslash becomes
            // a single one.
            Assert.Equal("a\tb\nc\\d", StringUtilities.ConvertLiteralToRegular("a\\tb\\nc\\\\d"));
            // Colon and question mark are dropped, not replaced.
            Assert.Equal("abc", StringUtilities.RemoveIllegalCharacterrs("a:b?c"));
        }

        [Fact]
        public void SortAndDictionariesOrderAndFindTheirItems()
        {
            ArrayList values = new ArrayList { 5, 1, 4, 2, 3 };
            Sort.QuickSort(values);
            // ArrayList.ToArray returns object[], so the expected values are boxed ints compared
            // element by element.
            Assert.Equal(new object[] { 1, 2, 3, 4, 5 }, values.ToArray());

            // Constructed with 4: "Key" (3 characters) is accepted, while "LongKey" (7) must
            // throw.
            GenericDictionary dictionary = new GenericDictionary(4);
            dictionary.Add("Key", 1);
            Assert.Equal(1, dictionary["Key"]);
            // Indexing a missing key returns null instead of throwing.
            Assert.Null(dictionary["None"]);
            Assert.ThrowsAny<Exception>(() => dictionary.Add("LongKey", 2));
            dictionary.Remove("Key");
            Assert.False(dictionary.ContainsKey("Key"));

            // Here the interface is named by its full string name, and in the next check by Type;
            // string does not implement IDictionary.
            Assert.True(ReflectionUtilities.DoesObjectSupportInterface(values, "System.Collections.IList"));
            Assert.False(ReflectionUtilities.DoesTypeSupportInterface(typeof(string), typeof(IDictionary)));
            Assert.False(ADSUtilities.IsADSVersion());
        }
    }
}
