/*
 * Extends terminal data with UI state: a foreground brush, a verify flag and an age. Copying
 * through AssignValues recomputes the verify flag from the copied capabilities and from whether a
 * project compare service is registered. Equality adds a foreground color comparison on top of the
 * base equality, and TerminalSelectedEventArgs carries a selected terminal to handlers.
 */
using System.Diagnostics.CodeAnalysis;

using System.Windows.Media;
using Peldevio.ApplicationFramework.Transfer.TargetDescription;
using Peldevio.ApplicationFramework.Common.Service;
using Peldevio.ApplicationFramework.Interfaces;

namespace Peldevio.ApplicationFramework.Transfer.Wizards
{
    /// <summary>
    /// Transfer Info - IP,Brand & Target info
    /// </summary>
    public class TerminalAppearanceInfo : TerminalInfo
    {
        /// <summary>
        /// This is checked against the service container on every read, so the verify flag reflects
        /// the services present at the moment values are assigned.
        /// </summary>
        private static bool IsiXRunning
        {
            get
            {
                return ServiceContainer.Instance.IsServicePresent<IProjectCompareService>();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether terminal supports verify all transfer methods.
        /// </summary>
        /// <value>
        ///   <c>true</c> if terminal supports all verify methods (StartCommSrv/StopCommSrv); otherwise, <c>false</c>.
        /// </value>
        public bool IsVerifySupported { get; set; }

        /// <summary>
        /// Gets or sets the age of the terminal.
        /// </summary>
        public int Age { get; set; }

        public Brush Foreground { get; set; }

        public TerminalAppearanceInfo()
        {
        }

        /// <summary>
        /// Copies through AssignValues(TerminalInfo), which also sets IsVerifySupported.
        /// </summary>
        public TerminalAppearanceInfo(TerminalInfo info) : this()
        {
            this.AssignValues(info);
        }

        /// <summary>
        /// Copies the base fields and Foreground. IsVerifySupported and Age are not touched here;
        /// only the TerminalInfo overload recomputes the flag.
        /// </summary>
        public virtual void AssignValues(TerminalAppearanceInfo value)
        {
            base.AssignValues(value);
            this.Foreground = value.Foreground;
        }

        /// <summary>
        /// The runtime type decides whether Foreground is copied. In both cases the verify flag is
        /// then derived from this object's copied Supports properties.
        /// </summary>
        public override void AssignValues(TerminalInfo value)
        {
            if (value is TerminalAppearanceInfo)
            {
                AssignValues(value as TerminalAppearanceInfo);
            }
            else
            {
                base.AssignValues(value);
            }

            this.SetVerifyPossibility();
        }

        [SuppressMessage("Microsoft.Performance", "CA1808:AvoidCallsThatBoxValueTypes", MessageId = "System.Object.#Equals(System.Object,System.Object,System.String)", Justification = "Caller should take care of this"), 
            SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Caller should take care of this")]
        public override bool Equals(object obj)
        {
            // Objects that are not TerminalAppearanceInfo compare unequal even when the base
            // considers them equal.
            bool result = base.Equals(obj);
            if (result)
            {
                var terminalAppearanceInfo = obj as TerminalAppearanceInfo;
                if (terminalAppearanceInfo != null)
                {
                    // A Foreground that was never set is equal only to another unset one.
                    if (terminalAppearanceInfo.Foreground == null || Foreground == null)
                        return terminalAppearanceInfo.Foreground == Foreground;
                    // Both brushes must be SolidColorBrush here, as SetForeground and
                    // ResetForground create, or the casts throw InvalidCastException.
                    return ((SolidColorBrush)terminalAppearanceInfo.Foreground).Color == ((SolidColorBrush)Foreground).Color;
                }
            }
            return false;
        }

        /// <summary>
        /// The hash uses only base data, so objects that differ only in Foreground share a hash,
        /// which stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Starts black and turns gray (189, 189, 189) when having a brand matches isTargetingCE. A
        /// branded terminal with isTargetingCE true, or an unbranded one with it false, becomes
        /// gray; the other two cases stay black.
        /// </summary>
        public void SetForeground(bool isTargetingCE)
        {
            Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            if (!string.IsNullOrEmpty(Brand))
            {
                if (isTargetingCE)
                {
                    Foreground = new SolidColorBrush(Color.FromRgb(189, 189, 189));
                }
            }
            else if (!isTargetingCE)
            {
                Foreground = new SolidColorBrush(Color.FromRgb(189, 189, 189));
            }
        }

        public void ResetForground()
        {
            Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
        }

        /// <summary>
        /// Verify requires the project compare service plus support for both starting and stopping
        /// the communication server.
        /// </summary>
        private void SetVerifyPossibility()
        {
            if (!IsiXRunning)
            {
                IsVerifySupported = false;
                return;
            }

            IsVerifySupported = this.SupportsStartCommunicationServer && this.SupportsStopCommunicationServer;
        }
    }

    public class TerminalSelectedEventArgs : System.EventArgs
    {
        public TerminalAppearanceInfo TerminalInfo { get; private set; }
        public TerminalSelectedEventArgs(TerminalAppearanceInfo terminalInfo)
        {
            TerminalInfo = terminalInfo;
        }
    }
}
