using System.Globalization;

namespace LANG
{
    //teksty programu po angielsku lub po polsku, zależnie od języka interfejsu
    public static class Lang
    {
        /// <summary>
        /// Gives the Polish text when the current UI culture is Polish and the English text
        /// otherwise; section and key name the text and choose nothing, as there are no language
        /// files.
        /// </summary>
        public static string translate(string section, string key, string english, string polish)
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "pl" ? polish : english;
        }

        public static string OF
        {
            get { return translate("LANG", "OF", "of", "z"); }
        }

        public static string ERROR
        {
            get { return translate("LANG", "ERROR", "Error", "Błąd"); }
        }
    }
}
