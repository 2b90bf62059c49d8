/*
 * Shared tokens in percent-sign form: one per metadata field, one for the filename, and short and
 * long forms of the current, creation and modification dates, plus a freeware file limit. The
 * fields are static and not readonly, so any code can change them.
 */
namespace ElvoZa.Resources
{
    public partial class Definitions
    {
        public static string FilenamePlaceholder = "%filename%";
        public static string TitlePlaceholder = "%title%";
        public static string AuthorPlaceholder = "%author%";
        public static string SubjectPlaceholder = "%subject%";
        public static string KeywordsPlaceholder = "%keywords%";
        public static string CreatorPlaceholder = "%creator%";
        public static string ProducerPlaceholder = "%producer%";
        public static string CurrentDate = "%current_date%";
        public static string CurrentDateLong = "%current_date_long%";
        public static string CreationDate = "%creation_date%";
        public static string CreationDateLong = "%creation_date_long%";
        public static string ModificationDate = "%modification_date%";
        public static string ModificationDateLong = "%modification_date_long%";

        public static int FreewareMaxFileCount = 5;
    }
}
