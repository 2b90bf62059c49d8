namespace ElvoZa.Properties
{
    /// <summary>The user's settings, kept by the .NET settings system in the user's profile.</summary>
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool CallUpgrade
        {
            get { return (bool)this["CallUpgrade"]; }
            set { this["CallUpgrade"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string LicenseType
        {
            get { return (string)this["LicenseType"]; }
            set { this["LicenseType"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string TrialLicense
        {
            get { return (string)this["TrialLicense"]; }
            set { this["TrialLicense"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Page {pagenumber} of {pagecount}")]
        public string TextOverlayText
        {
            get { return (string)this["TextOverlayText"]; }
            set { this["TextOverlayText"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Arial")]
        public string TextFontFamily
        {
            get { return (string)this["TextFontFamily"]; }
            set { this["TextFontFamily"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("12")]
        public double TextFontSize
        {
            get { return (double)this["TextFontSize"]; }
            set { this["TextFontSize"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool TextIsItalic
        {
            get { return (bool)this["TextIsItalic"]; }
            set { this["TextIsItalic"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool TextIsBold
        {
            get { return (bool)this["TextIsBold"]; }
            set { this["TextIsBold"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool TextUnderline
        {
            get { return (bool)this["TextUnderline"]; }
            set { this["TextUnderline"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public int TextAlignment
        {
            get { return (int)this["TextAlignment"]; }
            set { this["TextAlignment"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Black")]
        public global::System.Drawing.Color TextForegroundColor
        {
            get { return (global::System.Drawing.Color)this["TextForegroundColor"]; }
            set { this["TextForegroundColor"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int TextHorizontalAlignment
        {
            get { return (int)this["TextHorizontalAlignment"]; }
            set { this["TextHorizontalAlignment"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("2")]
        public int TextVerticalAlignment
        {
            get { return (int)this["TextVerticalAlignment"]; }
            set { this["TextVerticalAlignment"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public int NumberingType
        {
            get { return (int)this["NumberingType"]; }
            set { this["NumberingType"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public int ManualTextOffsetX
        {
            get { return (int)this["ManualTextOffsetX"]; }
            set { this["ManualTextOffsetX"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public int ManualTextOffsetY
        {
            get { return (int)this["ManualTextOffsetY"]; }
            set { this["ManualTextOffsetY"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("100")]
        public int TextOpacity
        {
            get { return (int)this["TextOpacity"]; }
            set { this["TextOpacity"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int StartPage
        {
            get { return (int)this["StartPage"]; }
            set { this["StartPage"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public int EndPage
        {
            get { return (int)this["EndPage"]; }
            set { this["EndPage"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("0")]
        public int NumberingOffset
        {
            get { return (int)this["NumberingOffset"]; }
            set { this["NumberingOffset"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int NumberingInterval
        {
            get { return (int)this["NumberingInterval"]; }
            set { this["NumberingInterval"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool OverwriteExistingFiles
        {
            get { return (bool)this["OverwriteExistingFiles"]; }
            set { this["OverwriteExistingFiles"] = value; }
        }
    }
}
