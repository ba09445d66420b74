/*
 * Checks DisplayString, a text that holds one translation per supported language. Plain text is
 * copied into every language. Resource text is looked up per culture through a delegate that reads
 * TestStrings. Concatenation, equality, data-contract serialisation and the conversion of a
 * published notification into one language all build on those per-language texts. Each test builds
 * its own strings, so the tests share no state.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

namespace NORVOLOR.Mustang.Notification.Interfaces.Tests
{
    public class DisplayStringTests
    {
        [Fact]
        public void TextIsTheSameInEverySupportedLanguage()
        {
            var text = new DisplayString("Detector retracted");

            // Five entries means five supported languages, and a plain string fills all of them
            // with the same text, so any culture, "de" here, returns it unchanged.
            Assert.Equal(5, text.Translations.Count);
            Assert.All(text.Translations.Values, v => Assert.Equal("Detector retracted", v));
            Assert.Equal("Detector retracted", text.GetMatchingTranslation("de"));
            Assert.True(text.ContainsDisplayData());
        }

        [Fact]
        public void ResourceTextIsChosenPerLanguageAndFormattedWithItsArguments()
        {
            var name = new DisplayString(() => TestStrings.Detector);
            // Format keeps the resource pattern and its arguments, one of them another
            // DisplayString, so each language formats its own pattern with the name resolved in
            // that same language.
            var state = DisplayString.Format(() => TestStrings.DetectorState, name, 2.5);

            Assert.Equal("Detektor", name.GetMatchingTranslation(CultureInfo.GetCultureInfo("de")));
            // For "fr" the lookup gives the same text as for "en", not the German one.
            Assert.Equal("detector", name.GetMatchingTranslation("fr"));
            // The expected text is formatted with the current culture, so the decimal separator
            // follows the machine running the test, not the German culture.
            Assert.Equal(string.Format(CultureInfo.CurrentCulture, "Detektor ist {0:0.0} mm draußen", 2.5), state.GetMatchingTranslation("de"));
            Assert.Equal(string.Format(CultureInfo.CurrentCulture, "detector is {0:0.0} mm out", 2.5), state.GetMatchingTranslation("en"));
        }

        [Fact]
        public void OperatorsBuildNewStringsAndLeaveTheirOperandsAlone()
        {
            var name = new DisplayString(() => TestStrings.Detector);

            // Both string + DisplayString and DisplayString + DisplayString yield a DisplayString.
            // The literals go unchanged into every language, while name adds its own per-language
            // text.
            var sentence = "The " + name + ": " + new DisplayString("ok");
            // AppendLine changes sentence itself, adding Environment.NewLine to each translation.
            // The later check on name shows the concatenations left that operand unchanged.
            sentence.AppendLine();

            Assert.Equal("The Detektor: ok" + Environment.NewLine, sentence.GetMatchingTranslation("de"));
            Assert.Equal("The detector: ok" + Environment.NewLine, sentence.GetMatchingTranslation("en"));
            Assert.Equal("Detektor", name.GetMatchingTranslation("de"));
            // Equality compares the texts and is case-sensitive: "ab" built two ways is equal, "a"
            // and "A" are not, and comparing with null gives false.
            Assert.True(new DisplayString("a") + "b" == new DisplayString("ab"));
            Assert.True(new DisplayString("a") != new DisplayString("A"));
            Assert.False(new DisplayString("a") == null);
        }

        [Fact]
        public void AnUnknownCultureNameFallsBackToTheCurrentCulture()
        {
            var name = new DisplayString(() => TestStrings.Detector);

            // An unknown culture name does not throw; it gives the same text as the parameterless
            // overload.
            Assert.Equal(name.GetMatchingTranslation(), name.GetMatchingTranslation("no-such-culture-xx"));
        }

        [Fact]
        public void TranslationsSurviveTheDataContractRoundTrip()
        {
            var text = new DisplayString(() => TestStrings.Detector);
            var serializer = new DataContractSerializer(typeof(DisplayString));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, text);
                stream.Position = 0;
                var copy = (DisplayString)serializer.ReadObject(stream);

                // Equality after the round trip, plus the German lookup on the copy, shows that
                // every language's text is written and read back.
                Assert.Equal(text, copy);
                Assert.Equal("Detektor", copy.GetMatchingTranslation("de"));
            }
        }

        [Fact]
        public void ANotificationIsReadInOneLanguageAndCutToTheLimit()
        {
            var message = new DisplayString(() => TestStrings.Detector);
            // The 3 and the 7 come back as SenderId and MessageId, and the DisplayString is read
            // in the language passed to GetNotificationData.
            var published = new NotificationDataPublished(3, 7, message, "log", new DateTime(2026, 1, 2), Severity.Warning, Scope.Application);

            var german = published.GetNotificationData("de", 100);
            var cut = published.GetNotificationData("de", 5);

            Assert.Equal("Detektor", german.DisplayMessage);
            Assert.Equal(3, german.SenderId);
            Assert.Equal(7, german.MessageId);
            Assert.Equal(Severity.Warning, german.Severity);
            // With a limit of 5, the 8-character "Detektor" becomes four characters plus a
            // one-character ellipsis, exactly 5 long.
            Assert.Equal("Dete…", cut.DisplayMessage);
            Assert.Equal(5, cut.DisplayMessage.Length);
        }
    }
}
