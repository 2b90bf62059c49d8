using System.Windows.Controls;
using Peldevio.ApplicationFramework.Interfaces;

namespace Peldevio.ApplicationFramework.Transfer.Wizards.ProjectTransfer.Views
{
    /// <summary>
    /// Adds the most basic functionality to a transfer view.
    /// </summary>
    public interface ITransferView
    {
        /// <summary>
        /// Initializes the UI elements of the view.
        /// </summary>
        void InitializeView();
    }
}
