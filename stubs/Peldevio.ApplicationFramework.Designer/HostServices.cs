// Plain stand-ins for the services that the designer program registers for its tools (the host is not rebuilt):
// message boxes, the open project, comparing a project with the one on a terminal, and the brand's file extension.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Peldevio.ApplicationFramework.Interfaces;

namespace Peldevio.ApplicationFramework.Common.Service
{
    public class MessageBoxService : IMessageBoxService, IMessageBoxServiceCF
    {
        public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }

    /// <summary>The designer's project handling: a project is a folder, opened from a project file or archive.</summary>
    public class ProjectManager : IProjectManager, IProject
    {
        public bool IsProjectOpen
        {
            get { return FolderPath != null; }
        }

        public IProject Project
        {
            get { return this; }
        }

        public string FolderPath { get; private set; }

        public bool OpenProject(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            FolderPath = Path.GetDirectoryName(Path.GetFullPath(path));
            return true;
        }
    }

    /// <summary>Compares a project version file from a terminal with the open project's file of the same name.</summary>
    public class ProjectCompareService : IProjectCompareService
    {
        private readonly IProjectManager m_ProjectManager;

        public ProjectCompareService(IProjectManager projectManager)
        {
            m_ProjectManager = projectManager;
        }

        public bool CompareProjectVersionFile(string path)
        {
            if (!m_ProjectManager.IsProjectOpen)
            {
                return false;
            }
            string own = Path.Combine(m_ProjectManager.Project.FolderPath, Path.GetFileName(path));
            return File.Exists(own) && File.ReadAllBytes(own).SequenceEqual(File.ReadAllBytes(path));
        }
    }

    public class BrandServiceIde : IBrandServiceIde
    {
        public BrandServiceIde(string projectFileExtension)
        {
            ProjectFileExtension = projectFileExtension;
        }

        public string ProjectFileExtension { get; private set; }
    }
}
