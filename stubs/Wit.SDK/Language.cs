// Stand-in for the maker's SDK language module (Wit.SDK.Modular.Language): the current language and texts in two languages.
namespace Wit.SDK.Modular.Language.Emuns
{
    /// <summary>
    /// The stored value of a language is its number, so the numbers stay fixed.
    /// </summary>
    public enum LanguageType
    {
        ZHCN = 0,
        EN = 1,
        English = EN,
        日文 = 2,
    }
}

namespace Wit.SDK.Modular.Language
{
    using Wit.SDK.Modular.Language.Emuns;

    /// <summary>
    /// Holds the language the texts are shown in.
    /// </summary>
    public static class LanguageHelper
    {
        public static LanguageType LanguageType { get; set; } = LanguageType.ZHCN;

        /// <summary>
        /// The texts are held by Lang itself, so there are no language files to read.
        /// </summary>
        public static void Init(string languageDir)
        {
        }

        public static void Init(string languageDir, LanguageType languageType)
        {
            LanguageType = languageType;
        }
    }
}

namespace Wit.SDK.Modular.Language.Entity
{
    using Wit.SDK.Modular.Language.Emuns;

    /// <summary>
    /// A text in Chinese and English; ToString gives the one of the current language, and the
    /// other when that one is missing.
    /// </summary>
    public class Lang
    {
        public string ZHCN { get; set; }
        public string EN { get; set; }

        public override string ToString()
        {
            if (LanguageHelper.LanguageType == LanguageType.ZHCN)
                return ZHCN ?? EN ?? "";
            return EN ?? ZHCN ?? "";
        }
    }
}
