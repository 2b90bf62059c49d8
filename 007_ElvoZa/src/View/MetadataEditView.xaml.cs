/*
 * Code-behind for the metadata editor: it sets the two date pickers' culture from
 * App.CurrentLanguage and handles context-menu items that insert tokens from Definitions. Every
 * insert handler goes through InsertString, which walks from the clicked MenuItem to its
 * ContextMenu and on to the menu's PlacementTarget. InsertStringIntoTextBox then splices the token
 * in at the caret. RefreshBindings pushes the pickers' current values back to their binding
 * sources when called.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using ElvoZa.Resources;

namespace ElvoZa.View
{
    /// <summary>
    /// Interaction logic for MetadataEditView.xaml
    /// </summary>
    public partial class MetadataEditView : UserControl
    {
        public MetadataEditView()
        {
            this.InitializeComponent();

            // Only "de" languages get German date formatting; every other value falls back to
            // en-US, matching the mapping in App.
            if (App.CurrentLanguage.StartsWith("de"))
            {
                this.dateTimePickerCreationDate.CultureInfo = new CultureInfo("de-DE");
                this.dateTimePickerModificationDate.CultureInfo = new CultureInfo("de-DE");
            }

            else
            {
                this.dateTimePickerCreationDate.CultureInfo = new CultureInfo("en-US");
                this.dateTimePickerModificationDate.CultureInfo = new CultureInfo("en-US");    
            }
        }

        #region ContextMenu Insert

        private void MenuItemInsertFilename_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.FilenamePlaceholder);
        }

        private void MenuItemInsertTitle_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.TitlePlaceholder);
        }

        private void MenuItemInsertAuthor_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.AuthorPlaceholder);
        }

        private void MenuItemInsertSubject_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.SubjectPlaceholder);
        }

        private void MenuItemInsertKeywords_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.KeywordsPlaceholder);
        }

        private void MenuItemInsertCreator_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.CreatorPlaceholder);
        }

        private void MenuItemInsertProducer_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.ProducerPlaceholder);
        }

        private void MenuItemInsertCreationDate_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.CreationDate);
        }

        private void MenuItemInsertCreationDateLong_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.CreationDateLong);
        }

        private void MenuItemInsertModificationDate_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.ModificationDate);
        }

        private void MenuItemInsertModificationDateLong_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.ModificationDateLong);
        }

        private void MenuItemInsertCurrentDate_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.CurrentDate);
        }

        private void MenuItemInsertCurrentDateLong_Click(object sender, RoutedEventArgs e)
        {
            InsertString(sender, Definitions.CurrentDateLong);
        }

        #region Helpers

        /// <summary>
        /// Does nothing when the sender is not a MenuItem whose direct parent is a ContextMenu,
        /// which is the case for items nested in a submenu. When the menu was opened on something
        /// other than a TextBox, the cast yields null and the helper ignores it.
        /// </summary>
        private static void InsertString(object sender, string stringToInsert)
        {
            MenuItem menuItem = sender as MenuItem;

            if (menuItem != null)
            {
                ContextMenu contextMenu = menuItem.Parent as ContextMenu;

                if (contextMenu != null)
                {
                    TextBox targetTextBox = contextMenu.PlacementTarget as TextBox;
                    InsertStringIntoTextBox(targetTextBox, stringToInsert);
                }
            }
        }

        /// <summary>
        /// The token is inserted at the caret, and the caret is then placed right after it.
        /// Assigning Text moves the caret, so the position is saved first and restored at the end.
        /// </summary>
        private static void InsertStringIntoTextBox(TextBox textBox, string stringToInsert)
        {
            if (textBox != null)
            {
                int savedIndex = textBox.CaretIndex;

                if (textBox.CaretIndex <= 0)
                {
                    textBox.Focus();
                    savedIndex = textBox.CaretIndex;
                    // Focusing can move the caret, so savedIndex is read again after Focus and the
                    // token goes in at that new position.
                    textBox.Text = textBox.Text.Insert(textBox.CaretIndex, stringToInsert);
                }
                else
                {
                    textBox.Text = textBox.Text.Insert(textBox.CaretIndex, stringToInsert);
                    textBox.CaretIndex = textBox.Text.Length - 1;
                }

                // Example: with the caret at 4 in "Report" and a 6-character token, the text
                // becomes "Repo" + token + "rt" and the caret lands at 10, just after the token.
                textBox.CaretIndex = savedIndex + stringToInsert.Length;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Copies each picker's current Value into its binding source immediately, instead of
        /// waiting for the binding's own update trigger, so the bound data holds the dates shown on
        /// screen.
        /// </summary>
        internal void RefreshBindings()
        {
            this.dateTimePickerCreationDate.GetBindingExpression(Xceed.Wpf.Toolkit.DateTimePicker.ValueProperty).UpdateSource();
            this.dateTimePickerModificationDate.GetBindingExpression(Xceed.Wpf.Toolkit.DateTimePicker.ValueProperty).UpdateSource();
        }
    }
}
