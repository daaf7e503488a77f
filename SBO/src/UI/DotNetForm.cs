using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SAPbouiCOM;
using SBO.AddonLogic;
using SBO.UI.HostedForm;
using SBO.UI.HostedForm.Control;

namespace SBO.UI
{
    /// <summary>
    /// A .NET control shown as a client form of its own: OpenForm creates the form and hosts the control, docked, through
    /// the hoster; the form's module passes resize, activate and close on (found by the form's UniqueID).
    /// </summary>
    public abstract class DotNetForm : UserControl
    {
        private static readonly Dictionary<string, DotNetForm> OpenForms = new Dictionary<string, DotNetForm>();
        private B1Form _form;

        /// <summary>
        /// Builds the content; runs on the hoster's thread when the control is hosted.
        /// </summary>
        protected abstract void InitComponents();

        /// <summary>
        /// Creates a client form of the type and hosts this control in it.
        /// </summary>
        public void OpenForm(string formType, string title, int width, int height, BoFormBorderStyle borderStyle,
            DefaultWindowPosition defaultWindowPosition, BoFormStateEnum formState)
        {
            _form = new B1Form(B1Form.GenerateUniqueFormUid(), title, formType, borderStyle, width, height);
            _form.EndDesignNotification();
            if (defaultWindowPosition == DefaultWindowPosition.Centered)
                _form.Centrer();

            var uniqueId = _form.UniqueID;
            lock (OpenForms)
                OpenForms[uniqueId] = this;
            try
            {
                HosterController.MainHosterForm.Host(() =>
                {
                    InitComponents();
                    return this;
                }, new DockedPlacement(), _form);
            }
            catch (Exception)
            {
                lock (OpenForms)
                    OpenForms.Remove(uniqueId);
                _form.Close();
                throw;
            }

            _form.Visible = true;
            _form.State = formState;
        }

        /// <summary>
        /// The control hosted in the form with this UniqueID, or null.
        /// </summary>
        public static DotNetForm GetFormsByUniqueId(string uniqueId)
        {
            DotNetForm form;
            lock (OpenForms)
                return uniqueId != null && OpenForms.TryGetValue(uniqueId, out form) ? form : null;
        }

        /// <summary>
        /// Fits the control to the form's new client area.
        /// </summary>
        public void Resized()
        {
            this.HandleResize(new DockedPlacement(), _form);
        }

        /// <summary>
        /// Brings the control to the front when its form is activated.
        /// </summary>
        public void Active()
        {
            this.HandleActivated();
        }

        /// <summary>
        /// Forgets the control of the closed form and disposes it on its thread.
        /// </summary>
        public static void FormClosed(string uniqueId)
        {
            var form = GetFormsByUniqueId(uniqueId);
            if (form == null)
                return;
            lock (OpenForms)
                OpenForms.Remove(uniqueId);
            if (!form.IsDisposed)
                HosterController.MainHosterForm.Invoke(new MethodInvoker(form.Dispose));
        }
    }
}
