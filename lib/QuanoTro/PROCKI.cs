using System;

namespace QuanoTro
{
    //procedury pomocnicze programu
    public static class PROCKI
    {
        /// <summary>
        /// Sets target from stored "True"/"False" text; anything else, an empty value too, gives
        /// the default.
        /// </summary>
        public static void setBool(string text, ref bool target, bool def)
        {
            if (!bool.TryParse(text, out target))
                target = def;
        }

        public static bool isDBNull(object value)
        {
            return value == null || value is DBNull;
        }

        /// <summary>
        /// Year, month and day with the separator between them; dayFirst gives day, month, year.
        /// </summary>
        public static string DateToStr(DateTime date, bool dayFirst, string separator)
        {
            string y = date.Year.ToString("0000"), m = date.Month.ToString("00"), d = date.Day.ToString("00");
            if (dayFirst)
                return d + separator + m + separator + y;
            return y + separator + m + separator + d;
        }

        /// <summary>
        /// The date as DateToStr gives it, then between, then hours and minutes, and seconds when
        /// withSeconds is on.
        /// </summary>
        public static string DateTimeToStr(DateTime date, bool dayFirst, string dateSeparator, string timeSeparator, string between, bool withSeconds)
        {
            string time = date.Hour.ToString("00") + timeSeparator + date.Minute.ToString("00");
            if (withSeconds)
                time = time + timeSeparator + date.Second.ToString("00");
            return DateToStr(date, dayFirst, dateSeparator) + between + time;
        }
    }
}
