/*
 * Shared base for the transfer wizard views, each of which reconfigures one ProjectTransferWindow.
 * InitializeView, reached through ITransferView, hides every action button and the
 * compressed-project panel, shows the edit button and applies the subclass's title and
 * description. It then calls SetUpControls so the view can reveal its own controls.
 * UpdateButtonEnabledState moves to the application dispatcher when needed and then runs
 * UpdateButtonEnabledStateOverride, which subclasses extend after calling the base. Dispose,
 * reached through IDisposable, does nothing here.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Peldevio.ApplicationFramework.Transfer.TargetDescription;
using Peldevio.ApplicationFramework.Common.Service;
using Peldevio.ApplicationFramework.Interfaces;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer.Views
{
	public abstract class TransferViewBase : ITransferView, IDisposable
	{
		protected ProjectTransferWindow m_ProjectTransferWindow;

		protected TransferViewBase(ProjectTransferWindow projectTransferWindow)
		{
			m_ProjectTransferWindow = projectTransferWindow;
		}

		protected IProjectManager ProjectManager
		{
			// Looked up in the service container on every access rather than stored.
			get { return ServiceContainer.GetService<IProjectManager>(); }
		}

		protected bool InvokeRequired
		{
			get
			{
				Dispatcher currentDispatcher = Dispatcher.FromThread(Thread.CurrentThread);
				if (currentDispatcher == null)
				{
					// A thread without a dispatcher, such as a worker thread, always counts as
					// needing a hop to the UI thread.
					return true;
				}

				return Application.Current.Dispatcher != currentDispatcher;
			}
		}

		protected void UpdateButtonEnabledState()
		{
			if (InvokeRequired)
			{
				// Invoke is synchronous, so the caller waits until the update has run. The
				// re-entered call then finds InvokeRequired false and goes on to the override.
				Application.Current.Dispatcher.Invoke(new Action(UpdateButtonEnabledState));
				return;
			}
			UpdateButtonEnabledStateOverride();
		}

		protected abstract void SetUpControls();

		protected virtual void InitializeView()
		{
			m_ProjectTransferWindow.m_DownloadButton.Visibility = Visibility.Collapsed;
			m_ProjectTransferWindow.m_VerifyButton.Visibility = Visibility.Collapsed;
			m_ProjectTransferWindow.m_EditButton.Visibility = Visibility.Visible;
			m_ProjectTransferWindow.m_BackupButton.Visibility = Visibility.Collapsed;
			m_ProjectTransferWindow.m_CompressedProjectControlsGrid.Visibility = Visibility.Collapsed;
			m_ProjectTransferWindow.m_UploadFromTargetButton.Visibility = Visibility.Collapsed;
			m_ProjectTransferWindow.Title = Title;
			m_ProjectTransferWindow.Description = Description;

			// Called last so each view's visibility choices override the defaults set above.
			SetUpControls();
		}

		protected abstract string Title { get; }
		protected abstract string Description { get; }

		protected virtual void Dispose()
		{
		}

		protected virtual void UpdateButtonEnabledStateOverride()
		{
			bool isDisconnected = m_ProjectTransferWindow.TransferIsInDisconnectedState;
			// Shows the busy cursor during a transfer, and null restores the normal cursor. The
			// terminal list, address box and edit button are locked while a transfer runs.
			Mouse.OverrideCursor = isDisconnected ? null : Cursors.AppStarting;
			m_ProjectTransferWindow.m_Terminals.IsEnabled = isDisconnected;
			m_ProjectTransferWindow.m_TextBoxAddress.IsEnabled = isDisconnected;
			m_ProjectTransferWindow.m_EditButton.IsEnabled = isDisconnected;
		}

		void ITransferView.InitializeView()
		{
			InitializeView();
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}
	}
}
