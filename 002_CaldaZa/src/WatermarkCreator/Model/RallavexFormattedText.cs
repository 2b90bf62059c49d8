/*
 * Holds the formatting of one piece of text as a model that raises PropertyChanged when a value
 * changes. Every setter compares the new value with the stored one and raises the event only on a
 * difference; this is what ends the feedback loop with FormattedTextBox, which re-applies the
 * whole model on any change. FontWeight and FontStyle are excluded from XML serialization, and
 * their string counterparts carry them instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace WatermarkCreator.Model
{
    public class RallavexFormattedText : INotifyPropertyChanged
    {
        /// <summary>
        /// All fields start at their type defaults, so Text and FontFamily are null and FontSize is
        /// 0 until set.
        /// </summary>
        private string _text;
        private string _fontFamily;
        private double _fontSize;
        private FontWeight _fontWeight;
        private FontStyle _fontStyle;
        private TextAlignment _alignment;
        private Color _foregroundColor;
        private bool _underline;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // The strings are compared by value, so writing the same text again raises
                // nothing.
                if(value != _text)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        public string FontFamily
        {
            get
            {
                return _fontFamily;
            }
            set
            {
                if(value != _fontFamily)
                {
                    _fontFamily = value;
                    NotifyPropertyChanged("FontFamily");
                }
            }
        }

        public double FontSize
        {
            get
            {
                return _fontSize;
            }
            set
            {
                if(value != _fontSize)
                {
                    _fontSize = value;
                    NotifyPropertyChanged("FontSize");
                }
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public FontWeight FontWeight
        {
            get
            {
                return _fontWeight;
            }
            set
            {
                if(value != _fontWeight)
                {
                    _fontWeight = value;
                    NotifyPropertyChanged("FontWeight");
                }
            }
        }

        /// <summary>
        /// Only Bold and Normal survive the round trip through this string. For example, SemiBold
        /// reads as "normal" and comes back as Normal.
        /// </summary>
        public string FontWeightString
        {
            get
            {
                string weightStr = "normal";
                if(FontWeight == FontWeights.Bold)
                {
                    weightStr = "bold";
                }
                return weightStr;
            }
            set
            {
                // The match is case-sensitive, so "Bold" gives Normal. A null value throws when
                // Equals is called on it.
                if(value.Equals("bold"))
                {
                    FontWeight = FontWeights.Bold;
                }
                else
                    FontWeight = FontWeights.Normal;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public FontStyle FontStyle
        {
            get
            {
                return _fontStyle;
            }
            set
            {
                if(value != _fontStyle)
                {
                    _fontStyle = value;
                    NotifyPropertyChanged("FontStyle");
                }
            }
        }

        /// <summary>
        /// Only Italic and Normal survive the round trip; Oblique reads as "normal".
        /// </summary>
        public string FontStyleString
        {
            get
            {
                string styleStr = "normal";
                if(FontStyle == FontStyles.Italic)
                {
                    styleStr = "italic";
                }
                return styleStr;
            }
            set
            {
                // The match is case-sensitive like FontWeightString's, and a null value throws in
                // the same way.
                if(value.Equals("italic"))
                {
                    FontStyle = FontStyles.Italic;
                }
                else
                {
                    FontStyle = FontStyles.Normal;
                }
            }
        }

        public TextAlignment Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                if(value != _alignment)
                {
                    _alignment = value;
                    NotifyPropertyChanged("Alignment");
                }
            }
        }

        public Color ForegroundColor
        {
            get
            {
                return _foregroundColor;
            }
            set
            {
                if(value != _foregroundColor)
                {
                    _foregroundColor = value;
                    NotifyPropertyChanged("ForegroundColor");
                }
            }
        }

        public bool Underline
        {
            get
            {
                return _underline;
            }
            set
            {
                if(value != _underline)
                {
                    _underline = value;
                    NotifyPropertyChanged("Underline");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers nothing is raised. FormattedTextBox ignores the property name and
        /// re-applies the whole model for any name.
        /// </summary>
        protected void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
