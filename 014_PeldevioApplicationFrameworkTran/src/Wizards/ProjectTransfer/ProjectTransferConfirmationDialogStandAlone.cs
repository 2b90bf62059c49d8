/*
 * Builds, in code, a window that lists IProjectTransferConfirmInfo items as check boxes, each
 * bound to the item's KeepOnTerminal and labelled with its file name and description. The caller
 * sets FileNames before ShowDialog and reads KeepOnTerminal afterwards. The binding writes each
 * toggle to the item at once, so Cancel does not undo it; only the dialog result tells OK from
 * Cancel.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Peldevio.ApplicationFramework.Transfer
{
    /// <summary>
    /// Asks which files of the terminal to keep instead of overwriting: one check box per file, with its
    /// description. OK answers true; the choices are left in the files' KeepOnTerminal.
    /// </summary>
    public class ProjectTransferConfirmationDialogStandAlone : Window
    {
        private readonly ItemsControl m_Files = new ItemsControl();

        public ProjectTransferConfirmationDialogStandAlone()
        {
            Title = "Keep files on the terminal";
            Width = 480;
            Height = 360;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
            // The path resolves against each listed item, because the check box is the item
            // template below.
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding("KeepOnTerminal") { Mode = BindingMode.TwoWay });
            // For example, FileName "data.db" and Description "Recipe database" give the label
            // "data.db  Recipe database".
            check.SetBinding(ContentControl.ContentProperty, new MultiBinding
            {
                StringFormat = "{0}  {1}",
                Bindings = { new Binding("FileName"), new Binding("Description") }
            });
            // FrameworkElementFactory builds the template in code, with no XAML resource.
            m_Files.ItemTemplate = new DataTemplate { VisualTree = check };

            DockPanel panel = new DockPanel { Margin = new Thickness(8) };
            TextBlock text = new TextBlock { Text = "These files on the terminal are newer or not part of the project. Checked files are kept.", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
            DockPanel.SetDock(text, Dock.Top);
            Button ok = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 8, 4, 0) };
            Button cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(0, 8, 0, 0) };
            // Cancel needs no handler: IsCancel closes the window with a false result.
            ok.Click += (sender, e) => DialogResult = true;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(text);
            panel.Children.Add(buttons);
            // Added last, so the DockPanel's default LastChildFill gives the list the space left
            // between the text and the buttons.
            panel.Children.Add(new ScrollViewer { Content = m_Files });
            Content = panel;
        }

        public BindingList<IProjectTransferConfirmInfo> FileNames
        {
            // Returns null until a list is set; only the setter fills ItemsSource, so the cast
            // matches what was stored.
            get { return (BindingList<IProjectTransferConfirmInfo>)m_Files.ItemsSource; }
            set { m_Files.ItemsSource = value; }
        }
    }
}
