/*
 * Replaces text in the six metadata fields of a PDF, ignoring case under the current culture, then
 * swaps the rewritten file in for the original. SearchAndReplaceInDocument reads the current
 * values from the Document model and builds the new ones with ReplaceString. It saves the PDF to a
 * randomly named file in the same folder and moves the original into the application's temp folder
 * under a tick-stamped name. It then renames the new file into place. Each processed path is
 * recorded in the caller's set of modified files.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using ElvoZa.Misc;
using ElvoZa.Model;
using ElvoZa.Resources;
using PdfSharp.Pdf.IO;

namespace ElvoZa.BL
{
    public class SearchAndReplaceBL
    {
        public static void SearchAndReplaceInDocument(HashSet<string> modifiedFiles, Document document, string searchFor, string replaceWith)
        {
            var pdfDocument = PdfReader.Open(document.FullPath, PdfDocumentOpenMode.Modify);

            var comparison = System.StringComparison.CurrentCultureIgnoreCase;

            // Matches are tested against the model's values, not the ones read from the opened
            // PDF, so the model must be current; a field with no match keeps whatever the PDF
            // already holds.
            if (document.Title.IndexOf(searchFor, comparison) >= 0)
            {
                pdfDocument.Info.Title = ReplaceString(document.Title, searchFor, replaceWith, comparison);
            }
            if (document.Author.IndexOf(searchFor, comparison) >= 0)
            {
                pdfDocument.Info.Author = ReplaceString(document.Author, searchFor, replaceWith, comparison);
            }
            if (document.Subject.IndexOf(searchFor, comparison) >= 0)
            {
                pdfDocument.Info.Subject = ReplaceString(document.Subject, searchFor, replaceWith, comparison);
            }
            if (document.Keywords.IndexOf(searchFor, comparison) >= 0)
            {
                pdfDocument.Info.Keywords = ReplaceString(document.Keywords, searchFor, replaceWith, comparison);
            }
            if (document.Creator.IndexOf(searchFor, comparison) >= 0)
            {
                pdfDocument.Info.Creator = ReplaceString(document.Creator, searchFor, replaceWith, comparison);
            }
            if (document.Producer.IndexOf(searchFor, comparison) >= 0)
            {
                // Producer is written through the raw info dictionary by its key rather than
                // through a typed property like the fields above.
                pdfDocument.Info.Elements.SetString("/Producer", ReplaceString(document.Producer, searchFor, replaceWith, comparison));
            }

            // Saving beside the original leaves the original file in place until the new one
            // exists.
            var tempFullPath = Path.Combine(Path.GetDirectoryName(document.FullPath), Path.GetRandomFileName());

            pdfDocument.Save(tempFullPath);

            pdfDocument.Close();

            pdfDocument.Dispose();

            if (File.Exists(tempFullPath))
            {
                // rename original file to make it a backup version; you can find the backup files in temp dir
                File.Move(document.FullPath, Path.Combine(PathHelper.GetTempPath(), Path.GetFileNameWithoutExtension(document.FullPath) + System.DateTime.Now.Ticks.ToString() + ".pdf"));

                // rename temporary file to original name
                File.Move(tempFullPath, document.FullPath);
            }

            if (!modifiedFiles.Contains(document.FullPath))
            {
                modifiedFiles.Add(document.FullPath);
            }
        }

        /// <summary>
        /// Replaces every non-overlapping match from left to right under the given comparison. For
        /// example, with IgnoreCase, str "AbcABC", oldValue "abc" and newValue "x" give "xx": the
        /// first match is at 0, the search resumes at 3 and matches again, then resumes at 6 and
        /// finds nothing. A null or empty oldValue returns str unchanged, which also keeps the loop
        /// from never ending.
        /// </summary>
        public static string ReplaceString(string str, string oldValue, string newValue, System.StringComparison comparison)
        {
            if (string.IsNullOrEmpty(oldValue))
            {
                return str;
            }

            var sb = new StringBuilder();

            int previousIndex = 0;
            int index = str.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(str.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                // Resuming the search after the match keeps matches from overlapping.
                index += oldValue.Length;

                previousIndex = index;
                index = str.IndexOf(oldValue, index, comparison);
            }
            sb.Append(str.Substring(previousIndex));

            return sb.ToString();
        }
    }
}
