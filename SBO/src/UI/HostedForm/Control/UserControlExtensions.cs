using System;
using System.Drawing;
using System.Windows.Forms;
using SBO.AddonLogic;

namespace SBO.UI.HostedForm.Control
{
    /// <summary>
    /// Actions on hosted controls; callable from any thread, they run on the control's thread and skip controls
    /// that are missing, disposed or have no handle.
    /// </summary>
    internal static class UserControlExtensions
    {
        /// <summary>
        /// Brings the control to the front and repaints it.
        /// </summary>
        internal static void HandleActivated(this UserControl control)
        {
            OnControlThread(control, () =>
            {
                control.BringToFront();
                control.Refresh();
            });
        }

        internal static void HandleShow(this UserControl control)
        {
            OnControlThread(control, control.Show);
        }

        internal static void HandleHide(this UserControl control)
        {
            OnControlThread(control, control.Hide);
        }

        /// <summary>
        /// Fits the control into the form's current client area according to the placement.
        /// </summary>
        internal static void HandleResize(this UserControl control, DotNetUserControlPlacement placement, B1Form form)
        {
            if (control == null)
                return;
            var bounds = GetBounds(placement, form.ClientWidth, form.ClientHeight);
            OnControlThread(control, () => control.Bounds = bounds);
        }

        /// <summary>
        /// Docked: the whole client area; FreePlacement: the client area less the margins.
        /// </summary>
        internal static Rectangle GetBounds(DotNetUserControlPlacement placement, int clientWidth, int clientHeight)
        {
            var free = placement as FreePlacement;
            if (free == null)
                return new Rectangle(0, 0, clientWidth, clientHeight);
            return new Rectangle(free.Left, free.Top,
                Math.Max(0, clientWidth - free.Left - free.Right), Math.Max(0, clientHeight - free.Top - free.Bottom));
        }

        /// <summary>
        /// A FromPane or ToPane of 0 shows the control in every pane, otherwise in FromPane to ToPane.
        /// </summary>
        internal static bool IsShownInPane(DotNetUserControlPlacement placement, int pane)
        {
            return placement.FromPane == 0 || placement.ToPane == 0 || pane >= placement.FromPane && pane <= placement.ToPane;
        }

        private static void OnControlThread(UserControl control, MethodInvoker action)
        {
            if (control == null || control.IsDisposed || !control.IsHandleCreated)
                return;
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
    }
}
