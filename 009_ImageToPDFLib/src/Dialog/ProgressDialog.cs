/*
 * Wraps the Windows shell's COM progress dialog. Each property setter stores its value and, once
 * ShowDialog has created the COM object, also sends it there at once, so values set before showing
 * are kept and applied when the dialog appears. ShowDialog merges the flags, creates the object,
 * sends the stored texts, starts it over the owner window, then sends the progress and resets the
 * time estimate. CloseDialog stops and releases the object, after which setters only store again
 * and ShowDialog can create a new one.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageToPDFLib.Dialog
{
    /// <summary>The Windows shell progress dialog (IProgressDialog), shown over the owner window.</summary>
    public class ProgressDialog
    {
        /// <summary>
        /// These values go unchanged into StartProgressDialog's dwFlags; ShowDialog ORs together
        /// the ones it is given.
        /// </summary>
        [Flags]
        public enum PROGDLG : uint
        {
            Normal = 0x0,
            Modal = 0x1,
            AutoTime = 0x2,
            NoTime = 0x4,
            NoMinimize = 0x8,
            NoProgressBar = 0x10,
            MarqueeProgress = 0x20,
            NoCancel = 0x40
        }

        /// <summary>
        /// Timer action that restarts the timer behind the remaining-time estimate.
        /// </summary>
        private const uint PDTIMER_RESET = 0x1;

        /// <summary>
        /// With an IUnknown-based interface, the methods are called by their position, so their
        /// order must match the COM interface exactly. Moving or dropping one sends calls to the
        /// wrong method.
        /// </summary>
        [ComImport, Guid("EBBC7C04-315E-11d2-B62F-006097DF5BD4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IProgressDialog
        {
            void StartProgressDialog(IntPtr hwndParent, [MarshalAs(UnmanagedType.IUnknown)] object punkEnableModless, PROGDLG dwFlags, IntPtr pvResevered);
            void StopProgressDialog();
            void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string pwzTitle);
            void SetAnimation(IntPtr hInstAnimation, ushort idAnimation);
            /// <summary>
            /// HasUserCancelled returns a BOOL, not an HRESULT, so PreserveSig keeps the runtime
            /// from treating the return value as an error code.
            /// </summary>
            [PreserveSig]
            [return: MarshalAs(UnmanagedType.Bool)]
            bool HasUserCancelled();
            void SetProgress(uint dwCompleted, uint dwTotal);
            void SetProgress64(ulong ullCompleted, ulong ullTotal);
            void SetLine(uint dwLineNum, [MarshalAs(UnmanagedType.LPWStr)] string pwzString, [MarshalAs(UnmanagedType.VariantBool)] bool fCompactPath, IntPtr pvResevered);
            void SetCancelMsg([MarshalAs(UnmanagedType.LPWStr)] string pwzCancelMsg, object pvResevered);
            void Timer(uint dwTimerAction, object pvResevered);
        }

        /// <summary>
        /// Creating this class with new creates the shell's COM object for that CLSID, and the
        /// object is then cast to IProgressDialog.
        /// </summary>
        [ComImport, Guid("F8383852-FCD3-11d1-A6B9-006097DF5BD4")]
        private class ProgressDialogCoClass
        {
        }

        private readonly IntPtr m_Owner;
        private IProgressDialog m_Dialog;
        private string m_Title = string.Empty, m_CancelMessage = string.Empty, m_Line1 = string.Empty, m_Line3 = string.Empty;
        /// <summary>
        /// With the default Maximum of 100, Value reads as a percentage, e.g. Value 40 fills 40/100
        /// of the bar.
        /// </summary>
        private uint m_Value, m_Maximum = 100;

        public ProgressDialog(IntPtr owner)
        {
            m_Owner = owner;
        }

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; if (m_Dialog != null) m_Dialog.SetTitle(value); }
        }

        public string CancelMessage
        {
            get { return m_CancelMessage; }
            set { m_CancelMessage = value; if (m_Dialog != null) m_Dialog.SetCancelMsg(value, null); }
        }

        public string Line1
        {
            get { return m_Line1; }
            set { m_Line1 = value; if (m_Dialog != null) m_Dialog.SetLine(1, value, false, IntPtr.Zero); }
        }

        public string Line3
        {
            get { return m_Line3; }
            set { m_Line3 = value; if (m_Dialog != null) m_Dialog.SetLine(3, value, false, IntPtr.Zero); }
        }

        public uint Maximum
        {
            get { return m_Maximum; }
            set { m_Maximum = value; if (m_Dialog != null) m_Dialog.SetProgress(m_Value, value); }
        }

        public uint Value
        {
            get { return m_Value; }
            set { m_Value = value; if (m_Dialog != null) m_Dialog.SetProgress(value, m_Maximum); }
        }

        public bool HasUserCancelled
        {
            // Gives false before ShowDialog and after CloseDialog, so a loop that polls it sees no
            // cancel while no dialog exists.
            get { return m_Dialog != null && m_Dialog.HasUserCancelled(); }
        }

        /// <summary>Shows the dialog with the given options and the texts set so far.</summary>
        public void ShowDialog(params PROGDLG[] flags)
        {
            // A second call while the dialog is open does nothing, and the new flags are ignored.
            if (m_Dialog != null)
            {
                return;
            }
            PROGDLG options = PROGDLG.Normal;
            foreach (PROGDLG flag in flags)
            {
                options |= flag;
            }
            m_Dialog = (IProgressDialog)new ProgressDialogCoClass();
            m_Dialog.SetTitle(m_Title);
            m_Dialog.SetCancelMsg(m_CancelMessage, null);
            m_Dialog.SetLine(1, m_Line1, false, IntPtr.Zero);
            m_Dialog.SetLine(3, m_Line3, false, IntPtr.Zero);
            // The null punkEnableModless means no window is disabled through that argument.
            m_Dialog.StartProgressDialog(m_Owner, null, options, IntPtr.Zero);
            m_Dialog.SetProgress(m_Value, m_Maximum);
            // Restarts the estimate's timer so the remaining time is measured from the moment of
            // showing.
            m_Dialog.Timer(PDTIMER_RESET, null);
        }

        public void CloseDialog()
        {
            if (m_Dialog == null)
            {
                return;
            }
            m_Dialog.StopProgressDialog();
            // Releases the COM object at once instead of waiting for garbage collection. Setting
            // the field to null afterwards makes setters store only and lets ShowDialog start
            // again.
            Marshal.ReleaseComObject(m_Dialog);
            m_Dialog = null;
        }
    }
}
