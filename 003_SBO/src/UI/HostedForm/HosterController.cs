// Plain stand-in hoster for .NET controls in client forms: a hidden Windows Forms window (off screen, no taskbar entry)
// on its own STA UI thread creates the controls and applies their placement and panes. Embedding the controls into the
// client's window is the host's part and is not done here.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SBO.AddonLogic;
using SBO.UI.HostedForm.Control;

namespace SBO.UI.HostedForm
{
    /// <summary>
    /// Gives access to the one hoster of the process, started on first use.
    /// </summary>
    internal static class HosterController
    {
        private static readonly object Sync = new object();
        private static HosterForm _mainHosterForm;

        internal static HosterForm MainHosterForm
        {
            get
            {
                lock (Sync)
                {
                    return _mainHosterForm ?? (_mainHosterForm = HosterForm.Start());
                }
            }
        }
    }

    /// <summary>
    /// The hidden window that owns the hosted controls; everything touching them runs on its thread.
    /// </summary>
    internal class HosterForm : Form
    {
        private HosterForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(-32000, -32000);
            Size = new Size(1, 1);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        internal static HosterForm Start()
        {
            HosterForm hoster = null;
            Exception error = null;
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                try
                {
                    hoster = new HosterForm();
                    // The handle must exist before other threads can Invoke on the hoster.
                    var handle = hoster.Handle;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                ready.Set();
                if (error == null)
                    System.Windows.Forms.Application.Run(hoster);
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            ready.Close();
            if (error != null)
                throw new InvalidOperationException("The host for .NET controls could not be started: " + error.Message, error);
            return hoster;
        }

        /// <summary>
        /// Creates the control of the form and stores it in <see cref="DotNetUserControl.CreatedUserControl"/>.
        /// </summary>
        internal void InitiateDotNetUserControl(ModuleFormAdapterEx form, DotNetUserControl userControl)
        {
            userControl.CreatedUserControl = Host(userControl.Control, userControl.Placement, form);
        }

        /// <summary>
        /// Creates a control on the hoster's thread, placed in the client area of the form and shown only in its panes.
        /// Returns null when create returns null; exceptions of create reach the caller.
        /// </summary>
        internal UserControl Host(Func<UserControl> create, DotNetUserControlPlacement placement, B1Form form)
        {
            var bounds = UserControlExtensions.GetBounds(placement, form.ClientWidth, form.ClientHeight);
            var visible = UserControlExtensions.IsShownInPane(placement, form.PaneLevel);
            UserControl control = null;
            Exception error = null;
            Invoke(new MethodInvoker(() =>
            {
                try
                {
                    control = create();
                    if (control == null)
                        return;
                    control.Bounds = bounds;
                    control.Visible = visible;
                    Controls.Add(control);
                    // Creates the handle on this thread, also for a control that is not shown yet.
                    var handle = control.Handle;
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            }));
            if (error != null)
                throw new InvalidOperationException("The .NET control could not be created: " + error.Message, error);
            return control;
        }
    }
}
