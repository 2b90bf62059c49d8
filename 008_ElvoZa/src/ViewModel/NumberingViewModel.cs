/*
 * View model for page-numbering options: the text style, where the number sits, its opacity, the
 * page range, and the offset, interval and numbering type. It loads and saves these values in two
 * ways: through the Settings object, and as an XML file produced by XmlSerializer from this class.
 * Combo-box choices use Selected* wrappers picked from lists filled in the constructor, while
 * plain enum copies carry the same choice through XML. Several numeric setters also write their
 * own value to a fresh Settings and call Save each time they change, so only the remaining fields
 * go through SaveSettings.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using ElvoZa.Model;
using ElvoZa.Properties;
using ImageToPDFLib;
using ImageToPDFLib.ViewModel;
using WatermarkCreator.Model;

namespace ElvoZa.ViewModel
{
  [Serializable]
  public class NumberingViewModel : BaseViewModel
  {
    /// <summary>
    /// Backing fields: each public setter returns early when the value is unchanged, so these
    /// fields drive change notification and the per-field Settings saves.
    /// </summary>
    private bool _overwriteExistingFiles;
    private RallavexFormattedText _formattedText;
    private HorizontalAlignmentWithTranslation _selectedTextHorizontalAlignment;
    private VerticalAlignmentWithTranslation _selectedTextVerticalAlignment;
    private int _manualTextOffsetX;
    private int _manualTextOffsetY;
    private int _textOpacity;
    private int _startPage;
    private int _endPage;
    private int _numberingOffset;
    private int _numberingInterval;
    private NumberingTypeWithTranslation _selectedNumberingType;

    /// <summary>
    /// The lists must be filled here before any Load* helper runs, because those helpers index
    /// element 0. XmlSerializer also calls this constructor when it builds an instance, so loaded
    /// objects start with these defaults.
    /// </summary>
    public NumberingViewModel()
    {
      HorizontalAlignments = HorizontalAlignmentWithTranslation.GetAllValues();
      VerticalAlignments = VerticalAlignmentWithTranslation.GetAllValues();
      NumberingTypes = NumberingTypeWithTranslation.GetAllValues();
      FormattedText = new RallavexFormattedText
                      {
                        Text = "",
                        FontFamily = "Arial",
                        FontSize = 18d,
                        FontWeight = FontWeights.Normal,
                        FontStyle = System.Windows.FontStyles.Normal,
                        Alignment = TextAlignment.Left,
                        ForegroundColor = Colors.Black,
                        Underline = false,
                      };
      OverwriteExistingFiles = true;
    }

    /// <summary>
    /// Copies stored settings into the view model, converting between the settings' int and
    /// System.Drawing representations and the WPF types used by the view.
    /// </summary>
    internal void LoadFromSettings(Settings settings)
    {
      ManualTextOffsetX = settings.ManualTextOffsetX;
      ManualTextOffsetY = settings.ManualTextOffsetY;
      TextOpacity = settings.TextOpacity;
      // Left is the fallback if the stored alignment cannot be used.
      var alignment = TextAlignment.Left;
      try
      {
        alignment = (TextAlignment)settings.TextAlignment;
      }
      catch (Exception ex)
      {
        NLogger.Instance.Log(string.Format("Error parsing enum value [{0}]{1}", settings.TextAlignment, ex.Message), LogType.ERROR);
        NLogger.Instance.Log(ex.StackTrace, LogType.DEBUG);
      }
      // The colour is rebuilt channel by channel from System.Drawing.Color into a
      // System.Windows.Media.Color, and italic and bold are rebuilt from stored booleans.
      FormattedText = new RallavexFormattedText
                      {
                        Alignment = alignment,
                        FontFamily = settings.TextFontFamily,
                        FontSize = settings.TextFontSize,
                        FontStyle = settings.TextIsItalic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal,
                        FontWeight = settings.TextIsBold ? FontWeights.Bold : FontWeights.Normal,
                        ForegroundColor = Color.FromArgb(settings.TextForegroundColor.A, settings.TextForegroundColor.R, settings.TextForegroundColor.G, settings.TextForegroundColor.B),
                        Text = settings.TextOverlayText,
                        Underline = settings.TextUnderline,
                      };
      // Each helper falls back to the first list entry when the stored int matches nothing.
      LoadTextHorizontalAlignmentsFromSettings(settings);
      LoadTextVerticalAlignmentsFromSettings(settings);
      LoadNumberingTypeFromSettings(settings);
      // These assignments go through the clamping setters, so a stored StartPage of 0 becomes 1
      // and a negative EndPage becomes 0, and the setters save the clamped values back to
      // Settings.
      StartPage = settings.StartPage;
      EndPage = settings.EndPage;
      NumberingOffset = settings.NumberingOffset;
      NumberingInterval = settings.NumberingInterval;
      OverwriteExistingFiles = settings.OverwriteExistingFiles;
    }

    /// <summary>
    /// Only the text style, the alignments, the numbering type and the overwrite flag are written
    /// here. Offsets, opacity, page range, offset and interval are saved by their own setters when
    /// they change.
    /// </summary>
    internal void SaveSettings()
    {
      var settings = new Settings
                     {
                       TextOverlayText = FormattedText.Text,
                       TextFontFamily = FormattedText.FontFamily,
                       TextFontSize = FormattedText.FontSize,
                       TextUnderline = FormattedText.Underline,
                       TextAlignment = (int)FormattedText.Alignment,
                       TextIsItalic = FormattedText.FontStyle == System.Windows.FontStyles.Italic,
                       TextIsBold = FormattedText.FontWeight == FontWeights.Bold,
                       TextForegroundColor = System.Drawing.Color.FromArgb(FormattedText.ForegroundColor.A, FormattedText.ForegroundColor.R, FormattedText.ForegroundColor.G, FormattedText.ForegroundColor.B),
                       TextHorizontalAlignment = (int)SelectedTextHorizontalAlignment.HorizontalAlignment,
                       TextVerticalAlignment = (int)SelectedTextVerticalAlignment.VerticalAlignment,
                       NumberingType = (int)SelectedNumberingType.NumberingType,
                       OverwriteExistingFiles = OverwriteExistingFiles,
                     };
      settings.Save();
    }

    /// <summary>
    /// FileMode.Open makes this throw when the file does not exist. Deserializing sets public
    /// properties on a temporary instance, and those setters may call Settings.Save before anything
    /// is copied here.
    /// </summary>
    public void LoadFromFile(string filename)
    {
      var serializer = new System.Xml.Serialization.XmlSerializer(typeof(NumberingViewModel));
      using (var stream = new System.IO.FileStream(filename, System.IO.FileMode.Open))
      {
        var loaded = (NumberingViewModel)serializer.Deserialize(stream);
        if (loaded != null)
        {
          ManualTextOffsetX = loaded.ManualTextOffsetX;
          ManualTextOffsetY = loaded.ManualTextOffsetY;
          TextOpacity = loaded.TextOpacity;
          // The loaded FormattedText instance is taken over as is rather than copied. The
          // temporary object is discarded afterwards.
          FormattedText = loaded.FormattedText;
          StartPage = loaded.StartPage;
          EndPage = loaded.EndPage;
          NumberingOffset = loaded.NumberingOffset;
          NumberingInterval = loaded.NumberingInterval;
          // Selected* properties are XmlIgnored, so the selections are rebuilt from the serialized
          // plain enum values. These calls also refresh this object's enum copies through the
          // Selected* setters.
          LoadTextHorizontalAlignmentsFromObject(loaded);
          LoadTextVerticalAlignmentsFromObject(loaded);
          LoadNumberingTypeFromObject(loaded);
          OverwriteExistingFiles = loaded.OverwriteExistingFiles;
        }
      }
    }

    /// <summary>
    /// FileMode.Create overwrites an existing file. Only public read/write properties without
    /// XmlIgnore are written: the offsets, opacity, text, page values, the three plain enum copies
    /// and the overwrite flag.
    /// </summary>
    public void SaveToFile(string filename)
    {
      var serializer = new System.Xml.Serialization.XmlSerializer(typeof(NumberingViewModel));
      using (var stream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
      {
        serializer.Serialize(stream, this);
      }
    }

    public bool OverwriteExistingFiles
    {
      get { return _overwriteExistingFiles; }
      set
      {
        if (value == _overwriteExistingFiles) return;
        _overwriteExistingFiles = value;
        NotifyPropertyChanged("OverwriteExistingFiles");
      }
    }

    /// <summary>
    /// The option lists are UI-only, so they are rebuilt by the constructor rather than serialized.
    /// </summary>
    [XmlIgnore]
    public ObservableCollection<HorizontalAlignmentWithTranslation> HorizontalAlignments { get; private set; }
    [XmlIgnore]
    public ObservableCollection<VerticalAlignmentWithTranslation> VerticalAlignments { get; private set; }

    public RallavexFormattedText FormattedText
    {
      get { return _formattedText; }
      set
      {
        // Compares by reference, so assigning a new object with equal contents still raises the
        // notification.
        if (value == _formattedText) return;
        _formattedText = value;
        NotifyPropertyChanged("FormattedText");
      }
    }

    /// <summary>
    /// The view binds here. The setter mirrors the choice into TextHorizontalAlignment, which is
    /// the value that reaches the XML file.
    /// </summary>
    [XmlIgnore]
    public HorizontalAlignmentWithTranslation SelectedTextHorizontalAlignment
    {
      get { return _selectedTextHorizontalAlignment; }
      set
      {
        if (value == _selectedTextHorizontalAlignment) return;
        _selectedTextHorizontalAlignment = value;
        TextHorizontalAlignment = _selectedTextHorizontalAlignment.HorizontalAlignment;
        NotifyPropertyChanged("SelectedTextHorizontalAlignment");
      }
    }

    /// <summary>
    /// Serialized copy of the selected horizontal alignment. It is written only by the selection
    /// setter and is read back by LoadTextHorizontalAlignmentsFromObject.
    /// </summary>
    public HorizontalAlignment TextHorizontalAlignment { get; set; }

    [XmlIgnore]
    public VerticalAlignmentWithTranslation SelectedTextVerticalAlignment
    {
      get { return _selectedTextVerticalAlignment; }
      set
      {
        if (value == _selectedTextVerticalAlignment) return;
        _selectedTextVerticalAlignment = value;
        TextVerticalAlignment = _selectedTextVerticalAlignment.VerticalAlignment;
        NotifyPropertyChanged("SelectedTextVerticalAlignment");
      }
    }

    /// <summary>
    /// Serialized copy of the selected vertical alignment, kept in step by the setter above.
    /// </summary>
    public VerticalAlignment TextVerticalAlignment { get; set; }

    public int ManualTextOffsetX
    {
      get { return _manualTextOffsetX; }
      set
      {
        if (value == _manualTextOffsetX) return;
        _manualTextOffsetX = value;
        // The new Settings carries only this field before Save is called. Other fields are not
        // read back first.
        var settings = new Settings
                       {
                         ManualTextOffsetX = _manualTextOffsetX
                       };
        settings.Save();
        NotifyPropertyChanged("ManualTextOffsetX");
      }
    }

    public int ManualTextOffsetY
    {
      get { return _manualTextOffsetY; }
      set
      {
        if (value == _manualTextOffsetY) return;
        _manualTextOffsetY = value;
        var settings = new Settings
                       {
                         ManualTextOffsetY = _manualTextOffsetY
                       };
        settings.Save();
        NotifyPropertyChanged("ManualTextOffsetY");
      }
    }

    /// <summary>
    /// Clamped to 0..100: -5 becomes 0 and 150 becomes 100. The early return compares the raw
    /// input, so a repeated out-of-range value is clamped, saved and announced again.
    /// </summary>
    public int TextOpacity
    {
      get { return _textOpacity; }
      set
      {
        if (value == _textOpacity) return;
        if (value < 0)
        {
          _textOpacity = 0;
        }
        else if (value >= 100)
        {
          _textOpacity = 100;
        }
        else
        {
          _textOpacity = value;
        }
        var settings = new Settings
                       {
                         TextOpacity = _textOpacity,
                       };
        settings.Save();
        NotifyPropertyChanged("TextOpacity");
        // TextOpacityMaskColor is derived from this value, so its binding must be refreshed as
        // well.
        NotifyPropertyChanged("TextOpacityMaskColor");
      }
    }

    /// <summary>
    /// Maps the percentage to an equal value in all four channels, so 50 gives 50 * 2.55 = 127.5,
    /// which the byte cast truncates to 127.
    /// </summary>
    [XmlIgnore]
    public Color TextOpacityMaskColor
    {
      get
      {
        var value = (byte)(TextOpacity * 2.55f);
        return Color.FromArgb(value, value, value, value);
      }
    }

    public int StartPage
    {
      get { return _startPage; }
      set
      {
        if (value == _startPage) return;
        // StartPage has a floor of 1, while EndPage below has a floor of 0.
        if (value < 1)
        {
          _startPage = 1;
        }
        else
        {
          _startPage = value;
        }
        var settings = new Settings
                       {
                         StartPage = _startPage
                       };
        settings.Save();
        NotifyPropertyChanged("StartPage");
      }
    }

    public int EndPage
    {
      get { return _endPage; }
      set
      {
        if (value == _endPage) return;
        if (value < 0)
        {
          _endPage = 0;
        }
        else
        {
          _endPage = value;
        }
        var settings = new Settings
                       {
                         EndPage = _endPage
                       };
        settings.Save();
        NotifyPropertyChanged("EndPage");
      }
    }

    public int NumberingOffset
    {
      get { return _numberingOffset; }
      set
      {
        if (value == _numberingOffset) return;
        _numberingOffset = value;
        // Reads the property, which returns the field just assigned, so the saved value equals the
        // new one.
        var settings = new Settings
                       {
                         NumberingOffset = NumberingOffset
                       };
        settings.Save();
        NotifyPropertyChanged("NumberingOffset");
      }
    }

    public int NumberingInterval
    {
      get { return _numberingInterval; }
      set
      {
        if (value == _numberingInterval) return;
        // Negative intervals are stored as 0. There is no upper bound.
        if (value < 0)
        {
          _numberingInterval = 0;
        }
        else
        {
          _numberingInterval = value;
        }
        var settings = new Settings
                       {
                         NumberingInterval = _numberingInterval,
                       };
        settings.Save();
        NotifyPropertyChanged("NumberingInterval");
      }
    }

    /// <summary>
    /// Serialized copy of the selected numbering type, set by SelectedNumberingType and read by
    /// LoadNumberingTypeFromObject.
    /// </summary>
    public NumberingType NumberingType { get; set; }

    [XmlIgnore]
    public NumberingTypeWithTranslation SelectedNumberingType
    {
      get { return _selectedNumberingType; }
      set
      {
        if (value == _selectedNumberingType) return;
        _selectedNumberingType = value;
        NumberingType = _selectedNumberingType.NumberingType;
        NotifyPropertyChanged("SelectedNumberingType");
      }
    }
    [XmlIgnore]
    public ObservableCollection<NumberingTypeWithTranslation> NumberingTypes { get; private set; }

    /// <summary>
    /// Selects the first entry up front, then replaces it with the first entry whose enum, cast to
    /// int, equals the stored int. With no match the first entry stays. An empty list would throw.
    /// </summary>
    internal void LoadTextHorizontalAlignmentsFromSettings(Settings settings)
    {
      SelectedTextHorizontalAlignment = HorizontalAlignments[0];
      for (var i = 0; i < HorizontalAlignments.Count; i++)
      {
        if ((int)HorizontalAlignments[i].HorizontalAlignment == settings.TextHorizontalAlignment)
        {
          SelectedTextHorizontalAlignment = HorizontalAlignments[i];
          return;
        }
      }
    }

    /// <summary>
    /// Same search as the settings version, but it compares enum values directly against the
    /// deserialized object's TextHorizontalAlignment.
    /// </summary>
    internal void LoadTextHorizontalAlignmentsFromObject(NumberingViewModel source)
    {
      SelectedTextHorizontalAlignment = HorizontalAlignments[0];
      for (var i = 0; i < HorizontalAlignments.Count; i++)
      {
        if (HorizontalAlignments[i].HorizontalAlignment == source.TextHorizontalAlignment)
        {
          SelectedTextHorizontalAlignment = HorizontalAlignments[i];
          return;
        }
      }
    }

    /// <summary>
    /// Vertical counterpart of the settings-based search. It falls back to the first entry.
    /// </summary>
    internal void LoadTextVerticalAlignmentsFromSettings(Settings settings)
    {
      SelectedTextVerticalAlignment = VerticalAlignments[0];
      for (var i = 0; i < VerticalAlignments.Count; i++)
      {
        if ((int)VerticalAlignments[i].VerticalAlignment == settings.TextVerticalAlignment)
        {
          SelectedTextVerticalAlignment = VerticalAlignments[i];
          return;
        }
      }
    }
    /// <summary>
    /// Matches the deserialized TextVerticalAlignment against the list. With no match the first
    /// entry stays selected.
    /// </summary>
    internal void LoadTextVerticalAlignmentsFromObject(NumberingViewModel source)
    {
      SelectedTextVerticalAlignment = VerticalAlignments[0];
      for (var i = 0; i < VerticalAlignments.Count; i++)
      {
        if (VerticalAlignments[i].VerticalAlignment == source.TextVerticalAlignment)
        {
          SelectedTextVerticalAlignment = VerticalAlignments[i];
          return;
        }
      }
    }

    /// <summary>
    /// Finds the numbering type whose int value equals the stored one. Otherwise it keeps the first
    /// entry.
    /// </summary>
    internal void LoadNumberingTypeFromSettings(Settings settings)
    {
      SelectedNumberingType = NumberingTypes[0];
      for (var i = 0; i < NumberingTypes.Count; i++)
      {
        if ((int)NumberingTypes[i].NumberingType == settings.NumberingType)
        {
          SelectedNumberingType = NumberingTypes[i];
          return;
        }
      }
    }

    /// <summary>
    /// Restores the numbering selection from a deserialized object's NumberingType. Element 0 is
    /// the fallback, so the list must not be empty.
    /// </summary>
    internal void LoadNumberingTypeFromObject(NumberingViewModel source)
    {
      SelectedNumberingType = NumberingTypes[0];
      for (var i = 0; i < NumberingTypes.Count; i++)
      {
        if (NumberingTypes[i].NumberingType == source.NumberingType)
        {
          SelectedNumberingType = NumberingTypes[i];
          return;
        }
      }
    }
  }
}
