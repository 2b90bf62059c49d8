using System.Windows;
using System.Windows.Controls;
using PdfSplitAndMergeWPF.Resources;

namespace PdfSplitAndMergeWPF.UI
{
    /// <summary>Asks how the program is used at its first start: ShowDialog answers true for freeware (non-commercial use), false for the commercial trial.</summary>
    public class SelectLicenseDialogXP : Window
    {
        public SelectLicenseDialogXP()
        {
            Title = Strings2.ApplicationName;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            Button freeware = new Button { Content = Strings.FreewareForNonCommercialPurposes, Margin = new Thickness(8), Padding = new Thickness(8) };
            Button trial = new Button { Content = Strings.TrialForCommercialPurposes, Margin = new Thickness(8), Padding = new Thickness(8) };
            freeware.Click += (sender, e) => DialogResult = true;
            trial.Click += (sender, e) => DialogResult = false;
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(freeware);
            panel.Children.Add(trial);
            Content = panel;
        }
    }
}
