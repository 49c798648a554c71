/*
 * Checks the library classes directly: CustomizeClient loads the sample Customize.xml, answers
 * page, product and language queries for the chosen language, and IniFile writes then reads values
 * in a temporary file.
 */
using System;
using System.IO;
using Xunit;

namespace Syromex.CBSCustomizedClient.Tests
{
    // The public classes used as calls.
    public class LibraryTests
    {
        static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Customize.xml");

        [Fact]
        public void SettingLanguageRereadsThatLanguagesPages()
        {
            Assert.True(CustomizeClient.Init(Sample, LanguageCode.ENG));
            Assert.Equal("https://www.product.example/buy.html", CustomizeClient.OrderPage);

            // Only the language changes, with no second Init, so these checks expect the French
            // order and support pages to be read from the same loaded file.
            CustomizeClient.LanguageCode = LanguageCode.FRA;

            Assert.Equal("https://www.product.example/fr/buy.html", CustomizeClient.OrderPage);
            Assert.Equal("https://www.product.example/fr/support.html", CustomizeClient.SupportPage);
            Assert.Equal("3050", CustomizeClient.PID);
        }

        [Fact]
        public void SupportLanguageListsTheFilesLanguages()
        {
            Assert.True(CustomizeClient.Init(Sample, LanguageCode.ENG));
            // The expected list holds exactly ENG then FRA, shown here joined with commas.
            Assert.Equal("ENG,FRA", string.Join(",", CustomizeClient.SupportLanguage));
        }

        [Fact]
        public void IniFileReadsBackWhatItWrote()
        {
            string path = Path.GetTempFileName();
            var ini = new IniFile(path);

            ini.IniWriteValue("System", "ProductID", "3050");
            ini.IniWriteValue("System", "Count", "7");

            Assert.Equal("3050", ini.IniReadValue("System", "ProductID"));
            // The third argument is the default, so this overload turns the stored "7" into the
            // int 7; the next line checks that an absent key gives back its default.
            Assert.Equal(7, ini.IniReadValue("System", "Count", 0));
            Assert.Equal("none", ini.IniReadValue("System", "Missing", "none"));
            File.Delete(path);
        }
    }
}
