/*
 * Hosts a text box with a formatting toolbar and keeps both in step with a RallavexFormattedText
 * model held in the FormattedText dependency property. Toolbar and text box handlers write each
 * change to the model and to textBox1. The model's PropertyChanged then calls
 * UpdateFromFormattedText, which re-applies every model value to textBox1 and calls
 * UpdateSelection to set the toolbar controls from it. With PDF14Fonts true, the model stores one
 * of three PDF family names while textBox1 shows an installed look-alike. UpdateSelectedColor and
 * UpdateUnderline read the model directly, so UpdateSelection expects FormattedText to be
 * non-null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CaldaZa.Util;
using CaldaZa.Misc;
using Util;
using WatermarkCreator.Model;
using System.ComponentModel;

namespace CaldaZa
{
    /// <summary>
    /// Interaction logic for FormattedTextBox.xaml
    /// </summary>
    public partial class FormattedTextBox : UserControl
    {
        /// <summary>
        /// The default is null. The constructor assigns a model, so OnFormattedTextPropertyChanged
        /// runs once during construction.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty =
        DependencyProperty.Register("FormattedText", typeof(RallavexFormattedText), typeof(FormattedTextBox), new UIPropertyMetadata(null, OnFormattedTextPropertyChanged));

        public static readonly DependencyProperty ContextMenuProperty =
                DependencyProperty.Register("ContextMenu", typeof(ContextMenu), typeof(FormattedTextBox), new UIPropertyMetadata(null, OnContextMenuPropertyChanged));

        /// <summary>
        /// The callback runs only when the value changes. The default of true is therefore never
        /// written to textBox1 here, and only a later change reaches it.
        /// </summary>
        public static readonly DependencyProperty AcceptsReturnProperty =
        DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(FormattedTextBox), new UIPropertyMetadata(true, OnAcceptsReturnPropertyChanged));

        /// <summary>
        /// Defaults to false, so construction lists and applies installed families.
        /// </summary>
        public static readonly DependencyProperty PDF14FontsProperty =
        DependencyProperty.Register("PDF14Fonts", typeof(bool), typeof(FormattedTextBox), new UIPropertyMetadata(false, OnPDF14FontsPropertyChanged));


        public FormattedTextBox()
        {
            this.InitializeComponent();
            // The list is filled before FormattedText is assigned below, because that assignment
            // already runs UpdateSelection, which sets SelectedItem on this combo box.
            _cmbFontFamilies.ItemsSource = from fontFamily in FontUtils.Families
                                           orderby fontFamily.Source
                                           select fontFamily;
            // Assigning the model runs OnFormattedTextPropertyChanged, which subscribes to it and
            // applies it. PDF14Fonts is still false here, so Arial is applied as is.
            FormattedText = new RallavexFormattedText()
            {
                Text = "",
                FontFamily = "Arial",
                FontSize = 18,
                FontWeight = FontWeights.Normal,
                FontStyle = FontStyles.Normal,
                Alignment = TextAlignment.Left,
                ForegroundColor = Colors.Black,
                Underline = true
            };

            // This is a second pass: the property-changed callback has already run UpdateSelection
            // once for the new model.
            this.UpdateSelection();
        }

        /// <summary>
        /// OnFormattedTextPropertyChanged attaches this to each model that FormattedText takes and
        /// detaches it from the one before. Any single model change re-applies the whole model.
        /// Writing textBox1.Text raises TextChanged, which writes the same text back; the model
        /// setters skip equal values, so this ends.
        /// </summary>
        private void FormattedText_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateFromFormattedText(FormattedText);
        }


        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region lazy hack update selection

        /// <summary>
        /// The order matters. UpdateSelectedFontFamily resets the size list before
        /// UpdateSelectedFontSize selects from it, and UpdateTextAlignment may write the alignment
        /// back to the model.
        /// </summary>
        public void UpdateSelection()
        {
            this.UpdateSelectedFontFamily();
            this.UpdateSelectedFontSize();
            this.UpdateSelectedFontWeight();
            this.UpdateSelectedFontStyle();
            this.UpdateTextAlignment();
            this.UpdateSelectedColor();
            this.UpdateUnderline();
        }

        private void UpdateSelectedFontStyle()
        {
            // Only Italic checks the button; Oblique leaves it unchecked.
            toggleButtonItalic.IsChecked = this.textBox1.FontStyle == FontStyles.Italic;
        }

        private void UpdateSelectedFontFamily()
        {
            FontFamily family = this.textBox1.FontFamily;
            // In PDF14 mode the list holds the PDF names, which the model stores, while the text
            // box shows an installed look-alike.
            if (PDF14Fonts && FormattedText != null && !string.IsNullOrEmpty(FormattedText.FontFamily))
                family = new FontFamily(FormattedText.FontFamily);
            if (family != null)
                this._cmbFontFamilies.SelectedItem = family;

            // FontSizes builds a new array on every read, so each call gives the size combo box a
            // fresh list.
            this.comboBoxFontSizes.ItemsSource = FontSizes;
        }

        private void UpdateSelectedFontSize()
        {
            // The selection is made by value. A size of 18 matches a list entry, while a typed
            // size such as 13 matches none.
            this.comboBoxFontSizes.SelectedItem = this.textBox1.FontSize;
        }

        private void UpdateSelectedFontWeight()
        {
            // Only exactly Bold checks the button; SemiBold or Black leave it unchecked.
            _btnBold.IsChecked = this.textBox1.FontWeight == FontWeights.Bold;
        }

        private void UpdateTextAlignment()
        {
            
            // Besides setting the three buttons, this writes the alignment back to the model.
            // Justify is stored as Left. Trace: textBox1 is Justify, so the model gets Left and
            // raises PropertyChanged. UpdateFromFormattedText then sets textBox1 to Left,
            // UpdateSelection runs, the model is already Left, and no further event follows.
            switch (this.textBox1.TextAlignment)
            {
                case TextAlignment.Center:
                    if (FormattedText != null)
                        FormattedText.Alignment = TextAlignment.Center;
                    toggleButtonAlignLeft.IsChecked = false;
                    toggleButtonAlignCenter.IsChecked = true;
                    toggleButtonAlignRight.IsChecked = false;
                    break;
                case TextAlignment.Justify:
                    if (FormattedText != null)
                        FormattedText.Alignment = TextAlignment.Left;
                    toggleButtonAlignLeft.IsChecked = true;
                    toggleButtonAlignCenter.IsChecked = false;
                    toggleButtonAlignRight.IsChecked = false;
                    break;
                case TextAlignment.Left:
                    if (FormattedText != null)
                        FormattedText.Alignment = TextAlignment.Left;
                    toggleButtonAlignLeft.IsChecked = true;
                    toggleButtonAlignCenter.IsChecked = false;
                    toggleButtonAlignRight.IsChecked = false;
                    break;
                case TextAlignment.Right:
                    if (FormattedText != null)
                        FormattedText.Alignment = TextAlignment.Right;
                    toggleButtonAlignLeft.IsChecked = false;
                    toggleButtonAlignCenter.IsChecked = false;
                    toggleButtonAlignRight.IsChecked = true;
                    break;
                // Any other value changes neither the model nor the buttons.
                default:
                    break;
            }
            
        }


        #endregion


        public RallavexFormattedText FormattedText { get { return (RallavexFormattedText)GetValue(FormattedTextProperty); } set { SetValue(FormattedTextProperty, value); } }
        private static void OnFormattedTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the old model means a replaced model no longer drives this control. A
            // null new value subscribes nothing, and UpdateFromFormattedText then leaves textBox1
            // with its last formatting.
            FormattedTextBox formattedTextBox = source as FormattedTextBox;
            if (formattedTextBox != null)
            {
                RallavexFormattedText oldFormat = (RallavexFormattedText)e.OldValue;
                RallavexFormattedText newFormat = (RallavexFormattedText)e.NewValue;
                if (oldFormat != null)
                    oldFormat.PropertyChanged -= formattedTextBox.FormattedText_PropertyChanged;
                if (newFormat != null)
                    newFormat.PropertyChanged += formattedTextBox.FormattedText_PropertyChanged;
                formattedTextBox.UpdateFromFormattedText(newFormat);
            }
        }

        /// <summary>
        /// The method reads newFormat but the PDF14 branch writes FormattedText; in every call
        /// shown they are the same object. That write raises PropertyChanged and runs this method
        /// nested once more. The nested pass maps the PDF name to itself, so no further event is
        /// raised, and the outer pass then finishes.
        /// </summary>
        private void UpdateFromFormattedText(RallavexFormattedText newFormat)
        {

            if (newFormat != null)
            {
                this.textBox1.Text = newFormat.Text;
                // A null or empty family shows as Arial, and the model is left unchanged.
                if (string.IsNullOrEmpty(newFormat.FontFamily))
                    this.textBox1.FontFamily = new FontFamily("Arial");
                else
                {
                    // In PDF14 mode the model gets the standard PDF name and the text box an
                    // installed look-alike, as on the toolbar; a name that is not mapped becomes
                    // Helvetica and shows as Arial. For example "Courier New" becomes "Courier" in
                    // the model while the box shows Courier New.
                    if(PDF14Fonts)
                    {
                       
                        // These defaults are kept when the name is not one of the six recognised
                        // ones.
                        FontFamily convertedFont = new FontFamily("Arial");
                        string pdfFont = "Helvetica";
                        if (newFormat.FontFamily.Equals("Arial") ||
                            newFormat.FontFamily.Equals("Helvetica"))
                        {
                            convertedFont = new FontFamily("Arial");

                        }
                        else if (newFormat.FontFamily.Equals("Courier New") ||
                            newFormat.FontFamily.Equals("Courier"))
                        {
                            convertedFont = new FontFamily("Courier New");
                            pdfFont = "Courier";
                        }
                        else if (newFormat.FontFamily.Equals("Times New Roman") ||
                            newFormat.FontFamily.Equals("Times"))
                        {
                            convertedFont = new FontFamily("Times New Roman");
                            pdfFont = "Times";
                        }

                        if(FormattedText != null)
                            FormattedText.FontFamily = pdfFont;
                        this.textBox1.FontFamily = convertedFont;
                    }
                    else
                        this.textBox1.FontFamily = new FontFamily(newFormat.FontFamily);
                }
                this.textBox1.FontSize = newFormat.FontSize;
                this.textBox1.FontWeight = newFormat.FontWeight;
                this.textBox1.FontStyle = newFormat.FontStyle;
                this.textBox1.TextAlignment = newFormat.Alignment;
               
                // The text box takes the model colour here, as the picker raises no change event
                // when UpdateSelection sets the colour it already holds.
                this.textBox1.Foreground = new SolidColorBrush(newFormat.ForegroundColor);

                // Null removes the decoration. UpdateUnderline inside UpdateSelection then sets it
                // again from FormattedText.
                this.textBox1.TextDecorations = (newFormat.Underline) ? TextDecorations.Underline : null;
                UpdateSelection();
            }
        }

        public ContextMenu ContextMenu { get { return (ContextMenu)GetValue(ContextMenuProperty); } set { SetValue(ContextMenuProperty, value); } }
        private static void OnContextMenuPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FormattedTextBox formattedTextBox = source as FormattedTextBox;
            if (formattedTextBox != null)
            {
                ContextMenu menu = (ContextMenu)e.NewValue;
                // The new menu replaces the one on textBox1, and null clears it. The property is
                // registered on this control's own type, so it is what this setter and the
                // callback use.
                formattedTextBox.textBox1.ContextMenu = menu;
            }
        }

        public bool AcceptsReturn { get { return (bool)GetValue(AcceptsReturnProperty); } set { SetValue(AcceptsReturnProperty, value); } }
        private static void OnAcceptsReturnPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FormattedTextBox formattedTextBox = source as FormattedTextBox;
            if (formattedTextBox != null)
            {
                // Only changed values reach textBox1 through this callback.
                formattedTextBox.textBox1.AcceptsReturn = (bool)e.NewValue;
            }
        }

        public bool PDF14Fonts { get { return (bool)GetValue(PDF14FontsProperty); } set { SetValue(PDF14FontsProperty, value); } }
        /// <summary>
        /// True lists the three PDF families; setting the property back to false lists the installed
        /// families again.
        /// </summary>
        private static void OnPDF14FontsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FormattedTextBox formattedTextBox = source as FormattedTextBox;
            if (formattedTextBox != null)
            {
                // Only the list changes here. The model's family and textBox1's font are remapped
                // at the next UpdateFromFormattedText or family selection. The installed list is
                // queried and sorted again on each switch back.
                formattedTextBox._cmbFontFamilies.ItemsSource = (bool)e.NewValue ? FontUtils.PDF14Families
                    : FontUtils.Families.OrderBy(fontFamily => fontFamily.Source);
            }
        }

        /// <summary>
        /// Fourteen sizes from 8 to 96. A new array is created on each read, so changes a caller
        /// makes to one array never reach the next.
        /// </summary>
        public static double[] FontSizes
        {
            get
            {
                return new double[] { 8, 9, 10, 11, 12, 14, 18, 24, 30, 36, 48, 60, 72, 96 };
            }
        }

        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProcessFontFamilySelectionChanged(e.AddedItems);
        }

        /// <summary>
        /// Only the first added item is used. The model is written before textBox1, and that write
        /// raises PropertyChanged, so the whole model is re-applied before the text box font is set
        /// again below.
        /// </summary>
        private void ProcessFontFamilySelectionChanged(IList addedItems)
        {
            if (addedItems.Count > 0)
            {
                FontFamily family = addedItems[0] as FontFamily;
                if (family != null)
                {
                    // FontFamily.ToString gives the family's name. The three PDF names map to
                    // Arial, Courier New and Times New Roman, and any other name falls back to
                    // Arial.
                    if (PDF14Fonts)
                    {
                        FontFamily convertedFont = new FontFamily("Arial");
                        if (family.ToString().Equals("Helvetica"))
                        {
                            convertedFont = new FontFamily("Arial");

                        }
                        else if (family.ToString().Equals("Courier"))
                        {
                            convertedFont = new FontFamily("Courier New");
                        }
                        else if (family.ToString().Equals("Times"))
                        {
                            convertedFont = new FontFamily("Times New Roman");
                        }

                        if(FormattedText != null)
                            FormattedText.FontFamily = family.ToString();
                        this.textBox1.FontFamily = convertedFont;
                        // Returning here keeps the installed-family path below from overwriting
                        // the look-alike with the PDF family itself.
                        return;
                    }

                    if(FormattedText != null)
                        FormattedText.FontFamily = family.ToString();
                    this.textBox1.FontFamily = family;
                }
            }
        }

        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // The cast holds because the list items come from FontSizes, which is a double
                // array.
                double addedItem = (double)e.AddedItems[0];
                if(FormattedText != null)
                {
                    FormattedText.FontSize = addedItem;
                }
                this.textBox1.FontSize = addedItem;
            }
        }

        private void _btnBold_Click(Object sender, RoutedEventArgs e)
        {
            // The toggle follows textBox1's weight, not the button state, so any weight other than
            // Bold, such as SemiBold, becomes Bold on a click.
            if (this.textBox1.FontWeight == FontWeights.Bold)
            {
                if (FormattedText != null)
                    FormattedText.FontWeight = FontWeights.Normal;
                this.textBox1.FontWeight = FontWeights.Normal;
                _btnBold.IsChecked = false;
            }
            else
            {
                if (FormattedText != null)
                    FormattedText.FontWeight = FontWeights.Bold;
                this.textBox1.FontWeight = FontWeights.Bold;
                _btnBold.IsChecked = true;
            }
        }

        private void toggleButtonItalic_Click(Object sender, RoutedEventArgs e)
        {
            // Only Normal turns into Italic; Italic or Oblique turn into Normal.
            if (this.textBox1.FontStyle == FontStyles.Normal)
            {
                if (FormattedText != null)
                    FormattedText.FontStyle = FontStyles.Italic;
                this.textBox1.FontStyle = FontStyles.Italic;
                this.toggleButtonItalic.IsChecked = true;
            }
            else
            {
                if (FormattedText != null)
                    FormattedText.FontStyle = FontStyles.Normal;
                this.textBox1.FontStyle = FontStyles.Normal;
                this.toggleButtonItalic.IsChecked = false;
            }
        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(FormattedText != null)
            {
                FormattedText.Text = textBox1.Text;
            }
        }

        private void toggleButtonAlignLeft_Click(object sender, RoutedEventArgs e)
        {
            // Each alignment button sets textBox1 first, then UpdateTextAlignment copies that
            // value to the model and the buttons.
            this.textBox1.TextAlignment = TextAlignment.Left;
            this.UpdateTextAlignment();
        }

        private void toggleButtonAlignCenter_Click(object sender, RoutedEventArgs e)
        {
            this.textBox1.TextAlignment = TextAlignment.Center;
            this.UpdateTextAlignment();
        }

        private void toggleButtonAlignRight_Click(object sender, RoutedEventArgs e)
        {
            this.textBox1.TextAlignment = TextAlignment.Right;
            this.UpdateTextAlignment();
        }

        /// <summary>
        /// The model takes e.NewValue while textBox1 takes the picker's SelectedColor. When the
        /// picker itself is the sender, the picker is not written back, which avoids re-raising
        /// this handler from inside it.
        /// </summary>
        private void ColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            if(FormattedText != null)
            {
                FormattedText.ForegroundColor = e.NewValue;
            }
            textBox1.Foreground = new SolidColorBrush(colorPicker.SelectedColor);
            if (sender != colorPicker)
            {
                UpdateSelectedColor(); 
            }
        }

        private void UpdateSelectedColor()
        {
            // Reads FormattedText without a null check, so it needs a model to be set.
            colorPicker.SelectedColor = FormattedText.ForegroundColor;           
        }

        private void UpdateUnderline()
        {
            // Sets textBox1's decoration and the button from the model, and it also needs a
            // non-null FormattedText.
            if(FormattedText.Underline)
            {
                textBox1.TextDecorations = TextDecorations.Underline;
                toggleButtonUnderline.IsChecked = true;
            }
            else
            {
                textBox1.TextDecorations = null;
                toggleButtonUnderline.IsChecked = false;
            }
        }

        private void _cmbFontFamilies_TextInput(object sender, TextCompositionEventArgs e)
        {
        }

        private void comboBoxFontSizes_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text changes nothing.
            string value = comboBoxFontSizes.Text;
            double parsed = 0.0d;
            if(!string.IsNullOrEmpty(value))
            {
                // Only a leading space is checked. For example, " 24" is set to "24" and nothing
                // is applied on this pass.
                if (value.StartsWith(" "))
                {
                    comboBoxFontSizes.Text = value.Trim();
                    return;
                }
                // TryParse uses the current culture and allows surrounding whitespace, so "24 "
                // gives 24. Values above MaxFontSize are clamped: typing 40000 gives both the
                // model and textBox1 a size of 35791.
                if (double.TryParse(value, out parsed) && parsed > 0)
                {
                    if (parsed <= Misc.Definitions.MaxFontSize)
                    {
                        if (FormattedText != null)
                            FormattedText.FontSize = parsed;
                    }
                    else
                    {
                        if(FormattedText != null)
                            FormattedText.FontSize = Misc.Definitions.MaxFontSize;
                    }


                    // If assigning the size throws, textBox1 falls back to MaxFontSize, while the
                    // model keeps the value set above.
                    try
                    {
                        if (parsed <= Misc.Definitions.MaxFontSize)
                        {
                            textBox1.FontSize = parsed;
                        }
                        else
                            textBox1.FontSize = Misc.Definitions.MaxFontSize;
                    }
                    catch (System.Exception)
                    {

                        textBox1.FontSize = Misc.Definitions.MaxFontSize;
                    }
                }
                else
                {
                    // Unparsable text, zero or a negative size goes back to the size the text box
                    // already has, and the model is set to match.
                    if(FormattedText != null)
                        FormattedText.FontSize = textBox1.FontSize;
                    comboBoxFontSizes.Text = textBox1.FontSize.ToString();
                }
            }
        }

        private void toggleButtonUnderline_Click(object sender, RoutedEventArgs e)
        {
            // The click has already flipped IsChecked. A null state (indeterminate) changes
            // neither textBox1 nor the model.
            bool? value = toggleButtonUnderline.IsChecked;
            if(value.HasValue)
            {
                if (toggleButtonUnderline.IsChecked.Value == true)
                {
                    textBox1.TextDecorations = TextDecorations.Underline;
                    if (FormattedText != null)
                        FormattedText.Underline = true;
                }
                else
                {
                    textBox1.TextDecorations = null;
                    if (FormattedText != null)
                        FormattedText.Underline = false;
                }
            }
        }

        public void InsertString(string stringToInsert)
        {
            // The new text reaches the model through textBox1's TextChanged handler.
            ControlHelper.InsertStringIntoTextBox(textBox1, stringToInsert);
        }
    }


}
