using System.Collections.Generic;

namespace NORVOLOR.Mustang.Common
{
    /// <summary>
    /// The user-interface languages the product supports.
    /// </summary>
    public static class SupportedLanguages
    {
        /// <summary>
        /// The supported languages; English first, as the neutral language.
        /// </summary>
        public static IReadOnlyList<SupportedLanguage> Languages { get; } = new[]
        {
            new SupportedLanguage("en"),
            new SupportedLanguage("de"),
            new SupportedLanguage("fr"),
            new SupportedLanguage("ja"),
            new SupportedLanguage("zh-CN"),
        };
    }

    /// <summary>
    /// One supported language.
    /// </summary>
    public class SupportedLanguage
    {
        /// <summary>
        /// Initializes a new instance of the SupportedLanguage class.
        /// </summary>
        /// <param name="cultureName">The culture name, such as "en" or "zh-CN".</param>
        public SupportedLanguage(string cultureName)
        {
            CultureName = cultureName;
        }

        /// <summary>
        /// The culture name, such as "en" or "zh-CN".
        /// </summary>
        public string CultureName { get; }
    }
}
