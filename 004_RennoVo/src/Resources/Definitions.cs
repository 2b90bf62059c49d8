/*
 * Holds the placeholder tokens that PdfNumbering replaces in the label text. The fields are
 * public, static and writable, so changing one changes how every later label is filled in.
 */
namespace RennoVo.Resources
{
    public class Definitions
    {
        public Definitions()
        {
        }

        public static string FilenamePlaceholder = "{filename}";

        /// <summary>
        /// These page tokens are the only ones that can be written in Roman numerals. {pagecount}
        /// gives the real page count, while {lastpage} includes the numbering offset.
        /// </summary>
        public static string PageNumberPlaceholder = "{pagenumber}";
        public static string PageCountPlaceholder = "{pagecount}";
        public static string LastPagePlaceholder = "{lastpage}";

        public static string TitlePlaceholder = "{title}";
        public static string AuthorPlaceholder = "{author}";
        public static string SubjectPlaceholder = "{subject}";
        public static string KeywordsPlaceholder = "{keywords}";
        public static string CreatorPlaceholder = "{creator}";
        public static string ProducerPlaceholder = "{producer}";

        /// <summary>
        /// Each date has a short and a long form, and both are formatted according to the current
        /// thread's culture.
        /// </summary>
        public static string CurrentDate = "{current_date}";
        public static string CurrentDateLong = "{current_date_long}";

        public static string CreationDate = "{creation_date}";
        public static string CreationDateLong = "{creation_date_long}";

        public static string ModificationDate = "{modification_date}";
        public static string ModificationDateLong = "{modification_date_long}";
    }
}
