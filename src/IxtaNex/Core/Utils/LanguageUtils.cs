/*
 * Wraps LanguageHelper: the static constructor initializes it with WitApplication's language
 * directory, and Init initializes it again with that directory and a given language.
 */
using Wit.SDK.Modular.Language;
using Wit.SDK.Modular.Language.Emuns;
using Wit.IxtaNex.Core.Context;

namespace Wit.IxtaNex.Core.Utils
{
    /// <summary>
    /// 语言
    /// </summary>
    public class LanguageUtils
    {
        public static string LanguageFileDir;
        static LanguageUtils()
        {
           

            LanguageFileDir = WitApplication.LanguageFileDir;


            LanguageHelper.Init(LanguageFileDir);
        }
        public static void Init(LanguageType lang)
        {

            LanguageHelper.Init(LanguageFileDir, lang);
        }
    }
}
