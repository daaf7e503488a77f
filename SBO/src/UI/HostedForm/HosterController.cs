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
    /// Gives access to the one hoster of the process, started on first use and again when the one held was closed.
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
                    // The hoster is an open form of the process: code that closes every open form closes it too.
                    if (_mainHosterForm == null || _mainHosterForm.IsDisposed || !_mainHosterForm.IsHandleCreated)
                        _mainHosterForm = HosterForm.Start();
                    return _mainHosterForm;
                }
            }
        }

        /// <summary>
        /// Closes the hoster on its thread and waits until that thread has ended (at the add-on's shutdown).
        /// </summary>
        internal static void Stop()
        {
            lock (Sync)
            {
                if (_mainHosterForm == null)
                    return;
                if (!_mainHosterForm.IsDisposed && _mainHosterForm.IsHandleCreated)
                    _mainHosterForm.Invoke(new MethodInvoker(_mainHosterForm.Close));
                _mainHosterForm.UiThread.Join();
                _mainHosterForm = null;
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

        internal Thread UiThread { get; private set; }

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
            hoster.UiThread = thread;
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
