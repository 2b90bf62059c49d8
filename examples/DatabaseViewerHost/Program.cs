using System;
using System.Windows.Forms;
using Peldevio.ApplicationFramework.Applications.DatabaseViewer;

namespace DatabaseViewerHost
{
    /// <summary>
    /// Example host: a window that holds the database viewer control and loads the database file named on
    /// the command line.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            DataBaseViewerControl viewer = new DataBaseViewerControl { Dock = DockStyle.Fill };
            Form form = new Form { Text = "Database Viewer", ClientSize = viewer.Size };
            form.Controls.Add(viewer);
            if (args.Length > 0)
            {
                form.Load += (sender, e) => viewer.LoadDatabase(args[0]);
            }
            Application.Run(form);
        }
    }
}
