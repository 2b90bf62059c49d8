namespace PdfSplitAndMergeWPF.Properties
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
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool AdjustDpi
        {
            get { return (bool)this["AdjustDpi"]; }
            set { this["AdjustDpi"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool AdjustJpegQuality
        {
            get { return (bool)this["AdjustJpegQuality"]; }
            set { this["AdjustJpegQuality"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool AutoRefresh
        {
            get { return (bool)this["AutoRefresh"]; }
            set { this["AutoRefresh"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool SetPageSize
        {
            get { return (bool)this["SetPageSize"]; }
            set { this["SetPageSize"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool CreateBookmarks
        {
            get { return (bool)this["CreateBookmarks"]; }
            set { this["CreateBookmarks"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool ShowInViewer
        {
            get { return (bool)this["ShowInViewer"]; }
            set { this["ShowInViewer"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool OrientationIsPortrait
        {
            get { return (bool)this["OrientationIsPortrait"]; }
            set { this["OrientationIsPortrait"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool SaveSinglePDFFile
        {
            get { return (bool)this["SaveSinglePDFFile"]; }
            set { this["SaveSinglePDFFile"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool AlwaysSaveAs
        {
            get { return (bool)this["AlwaysSaveAs"]; }
            set { this["AlwaysSaveAs"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("150")]
        public int Dpi
        {
            get { return (int)this["Dpi"]; }
            set { this["Dpi"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("80")]
        public int JpegQuality
        {
            get { return (int)this["JpegQuality"]; }
            set { this["JpegQuality"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int Columns
        {
            get { return (int)this["Columns"]; }
            set { this["Columns"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int Rows
        {
            get { return (int)this["Rows"]; }
            set { this["Rows"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("1000")]
        public int MaxFileSize
        {
            get { return (int)this["MaxFileSize"]; }
            set { this["MaxFileSize"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("10")]
        public double ImageMarginLeft
        {
            get { return (double)this["ImageMarginLeft"]; }
            set { this["ImageMarginLeft"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("10")]
        public double ImageMarginTop
        {
            get { return (double)this["ImageMarginTop"]; }
            set { this["ImageMarginTop"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("10")]
        public double ImageMarginRight
        {
            get { return (double)this["ImageMarginRight"]; }
            set { this["ImageMarginRight"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("10")]
        public double ImageMarginBottom
        {
            get { return (double)this["ImageMarginBottom"]; }
            set { this["ImageMarginBottom"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("White")]
        public global::System.Drawing.Color BackgroundColor
        {
            get { return (global::System.Drawing.Color)this["BackgroundColor"]; }
            set { this["BackgroundColor"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("")]
        public string DestinationPath
        {
            get { return (string)this["DestinationPath"]; }
            set { this["DestinationPath"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Images.pdf")]
        public string Filename
        {
            get { return (string)this["Filename"]; }
            set { this["Filename"] = value; }
        }

        [global::System.Configuration.UserScopedSetting]
        [global::System.Configuration.DefaultSettingValue("A4")]
        public string PageSize
        {
            get { return (string)this["PageSize"]; }
            set { this["PageSize"] = value; }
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
    }
}
