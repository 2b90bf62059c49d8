/*
 * Inserts a string at a text box's caret and leaves the caret right after it. When the caret is at
 * 0 or less, the box is focused first and the caret read again. Example: "abcd" with the caret at
 * 2 and "XY" gives "abXYcd" with the caret at 4.
 */
using System.Windows.Controls;

namespace CaldaZa.Util
{
    public class ControlHelper
    {
        public static void InsertStringIntoTextBox(TextBox textBox, string stringToInsert)
        {
            if(textBox != null)
            {
                int caretIndex = textBox.CaretIndex;
                if (textBox.CaretIndex <= 0)
                {
                    textBox.Focus();
                    caretIndex = textBox.CaretIndex;
                    textBox.Text = textBox.Text.Insert(textBox.CaretIndex, stringToInsert);
                }
                else
                {
                    textBox.Text = textBox.Text.Insert(textBox.CaretIndex, stringToInsert);
                    textBox.CaretIndex = textBox.Text.Length - 1;
                }
                textBox.CaretIndex = caretIndex + stringToInsert.Length;
            }
            
        }
    }
}
