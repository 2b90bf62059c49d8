// Plain stand-ins for the designer program that hosts the transfer tool (the host is not rebuilt): its service
// container, thread pool helper, zip file access, controls reference, and the services the tool asks it for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Peldevio.ApplicationFramework.Interfaces;

namespace Peldevio.ApplicationFramework.Common.Service
{
    /// <summary>The designer's services by interface type; the host adds them at start.</summary>
    public class ServiceContainer
    {
        private static readonly ServiceContainer instance = new ServiceContainer();
        private readonly Dictionary<Type, object> m_Services = new Dictionary<Type, object>();

        public static ServiceContainer Instance
        {
            get { return instance; }
        }

        public void AddService<T>(T service) where T : class
        {
            lock (m_Services)
            {
                m_Services[typeof(T)] = service;
            }
        }

        public void RemoveService<T>() where T : class
        {
            lock (m_Services)
            {
                m_Services.Remove(typeof(T));
            }
        }

        public bool IsServicePresent<T>() where T : class
        {
            lock (m_Services)
            {
                return m_Services.ContainsKey(typeof(T));
            }
        }

        /// <summary>The service of that type, or null.</summary>
        public static T GetService<T>() where T : class
        {
            lock (instance.m_Services)
            {
                object service;
                return instance.m_Services.TryGetValue(typeof(T), out service) ? (T)service : null;
            }
        }
    }

    /// <summary>The run-time side of the service container: the same services.</summary>
    public static class ServiceContainerCF
    {
        /// <summary>The service of that type; throws when there is none.</summary>
        public static T GetService<T>() where T : class
        {
            T service = ServiceContainer.GetService<T>();
            if (service == null)
            {
                throw new InvalidOperationException("No service " + typeof(T).Name);
            }
            return service;
        }

        /// <summary>The service of that type, or null.</summary>
        public static T GetServiceSafe<T>() where T : class
        {
            return ServiceContainer.GetService<T>();
        }
    }
}

namespace Peldevio.ApplicationFramework.Common.Utilities
{
    public static class ThreadPoolHelperCF
    {
        /// <summary>Runs <paramref name="action"/> on <paramref name="state"/> on a thread pool thread.</summary>
        public static void QueueUserWorkItem<T>(T state, Action<T> action)
        {
            ThreadPool.QueueUserWorkItem(s => action((T)s), state);
        }
    }

    /// <summary>An opened zip archive.</summary>
    public interface IPeldevioZipFile : IDisposable
    {
        IEnumerable<string> GetFilePaths();
    }

    /// <summary>Opens zip archives (handed on to SharpZipLib).</summary>
    public class PeldevioZipFileFactory
    {
        public IPeldevioZipFile GetZipFile(string path)
        {
            return new PeldevioZipFile(new ZipFile(path));
        }

        private class PeldevioZipFile : IPeldevioZipFile
        {
            private readonly ZipFile m_ZipFile;

            internal PeldevioZipFile(ZipFile zipFile)
            {
                m_ZipFile = zipFile;
            }

            public IEnumerable<string> GetFilePaths()
            {
                return m_ZipFile.Cast<ZipEntry>().Where(e => e.IsFile).Select(e => e.Name).ToList();
            }

            public void Dispose()
            {
                ((IDisposable)m_ZipFile).Dispose();
            }
        }
    }
}

namespace Peldevio.ApplicationFramework.Controls.ReferenceEnforcer
{
    public static class ControlsReferenceEnforcer
    {
        /// <summary>Touches the controls assembly so that it stays referenced; the stand-in is that assembly.</summary>
        public static void EnforceAssemblyManifestReference()
        {
        }
    }
}

namespace Common.BatchBuild.Interfaces
{
    /// <summary>The designer's batch build of projects; the transfer tool names the namespace only.</summary>
    public interface IBatchBuildService
    {
    }
}

namespace Peldevio.ApplicationFramework.Interfaces
{
    public interface IProject
    {
        string FolderPath { get; }
    }

    public interface IProjectManager
    {
        bool IsProjectOpen { get; }
        IProject Project { get; }
        bool OpenProject(string path);
    }

    public interface IProjectCompareService
    {
        /// <summary>Whether the project version file received from a terminal matches the open project.</summary>
        bool CompareProjectVersionFile(string path);
    }

    public interface IBrandServiceIde
    {
        string ProjectFileExtension { get; }
    }

    public interface IMessageBoxService
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
    }

    public interface IMessageBoxServiceCF
    {
        DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
    }

    public interface IWindowService
    {
    }

    public interface IFileSettingsService
    {
        T LoadUserSettings<T>() where T : class;
    }

    public interface ITerminal
    {
        string Name { get; }
    }

    public interface ITargetInfo
    {
        ITerminal Terminal { get; }
    }

    public interface ITargetService
    {
        ITargetInfo CurrentTargetInfo { get; }
    }

    public interface IKeyboardLayoutInfo
    {
    }
}
