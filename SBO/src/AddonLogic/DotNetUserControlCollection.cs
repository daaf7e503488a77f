using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SBO.AddonLogic.Model;
using SBO.Logging;
using SBO.UI.HostedForm;
using SBO.UI.HostedForm.Control;

namespace SBO.AddonLogic
{
    /// <summary>
    /// Holds and manages the DotnetUserControls associated with a particular form
    /// </summary>
    public class DotNetUserControlCollection
    {
        private readonly ModuleFormAdapterEx _parent;

        internal readonly List<DotNetUserControl> Controls; 
        private System.Threading.Timer _timer;

        public DotNetUserControlCollection(ModuleFormAdapterEx parent)
        {
            _parent = parent;
            Controls = new List<DotNetUserControl>();
        }
        /// <summary>
        /// Add handling of a user control used by the form
        /// </summary>
        /// <param name="userControl">Func to setup the user contol in question</param>
        /// <param name="placement">The boundaries within the form or which it will fit</param>
        public T Add<T>(Func<T> userControl, DotNetUserControlPlacement placement) where T : UserControl
        {
            // In Hebrew, free placements swap their Left and Right margins to mirror the layout;
            // docked placements are left unchanged.
            if (Addon.CurrentRunningLanguage == SAPbouiCOM.BoLanguages.ln_Hebrew)
            {
                switch (placement.PlacementType)
                {
                    case DotNetUserControlPlacementType.Docked:
                        break;
                    case DotNetUserControlPlacementType.FreePlacement:
                        // The cast assumes the FreePlacement type matches its PlacementType value.
                        var placementFree = (FreePlacement)placement;
                        var left = placementFree.Left;
                        var right = placementFree.Right;

                        placementFree.Left = right;
                        placementFree.Right = left;

                        placement = placementFree;

                        break;
                    default:
                        break;
                }
            }

            var dotNetUserControl = new DotNetUserControl(userControl, placement);

            // Initiate the HostedForm
            HosterController.MainHosterForm.InitiateDotNetUserControl(_parent, dotNetUserControl);

            // Initiate the timer that refreshes the visible user controls every second
            if (_timer == null)
                _timer = new System.Threading.Timer(RefreshWindowCallback, null, new TimeSpan(0), new TimeSpan(0, 0, 1));

            lock (Controls)
                Controls.Add(dotNetUserControl);
            return dotNetUserControl.CreatedUserControl as T;
        }

        /// <summary>
        /// Runs on a timer thread over a copy of the list, so a control added meanwhile waits for
        /// the next round; each control's exception is logged so one failing control does not stop
        /// the others, and each control is touched on its own thread.
        /// </summary>
        private void RefreshWindowCallback(object state)
        {
            DotNetUserControl[] controls;
            lock (Controls)
                controls = Controls.ToArray();
            foreach (var userControl in controls)
            {
                try
                {
                    if (userControl.CreatedUserControl.Visible)
                        userControl.CreatedUserControl.HandleActivated();
                }
                catch (Exception e)
                {
                    Log.WriteDefaultLogEntry("Exception reloading Hosted Windows: " + e);
                }
            }
        }

        internal void HandlePanelevelSwitch(int newPane)
        {
            foreach (var userControl in Controls)
            {
                SwitchPane(userControl, newPane);
            }
        }

        /// <summary>
        /// Switch visibility of a DotNetUserControl depending on the form that is being actived and the paneLevel the form is in
        /// </summary>
        private void SwitchPane(DotNetUserControl dotNetUserControl, int newPane)
        {
            // A 0 in either FromPane or ToPane shows the control in every pane; otherwise the
            // bounds are inclusive, for example panes 2 to 4 show it for 2, 3 and 4.
            if (dotNetUserControl.Placement.FromPane == 0 || dotNetUserControl.Placement.ToPane == 0 ||
                newPane >= dotNetUserControl.Placement.FromPane && newPane <= dotNetUserControl.Placement.ToPane)
            {
                dotNetUserControl.CreatedUserControl.HandleShow();
            }
            else
            {
                dotNetUserControl.CreatedUserControl.HandleHide();
            }
        }
    }

    /// <summary>
    /// Holds a DotNetUserControl that has been added to a particular form along with it's placement info
    /// </summary>
    internal class DotNetUserControl
    {
        public Func<UserControl> Control { get; private set; }
        public DotNetUserControlPlacement Placement { get; set; }

        internal UserControl CreatedUserControl { get; set; }

        public DotNetUserControl(Func<UserControl> control, DotNetUserControlPlacement placement)
        {
            Control = control;
            Placement = placement;
        }
    }

    /// <summary>
    /// Placement that comes corresponds to DotVertical or DotHorisontal in hosted forms
    /// </summary>
    public class DockedPlacement : DotNetUserControlPlacement
    {
        /// <summary>
        /// FromPane and ToPane are both set to panelevel, so the control shows in that one pane or
        /// in all panes when it is 0.
        /// </summary>
        public DockedPlacement(int panelevel = 0) : base(DotNetUserControlPlacementType.Docked, panelevel, panelevel)
        {}
    }

    /// <summary>
    /// Placement that corresponds to Fill, SingleRow or MultiRow in hosted forms
    /// </summary>
    public class FreePlacement : DotNetUserControlPlacement
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
        public int Right { get; set; }

		public FreePlacement(int left, int top, int bottom, int right, int panelevel = 0) : base(DotNetUserControlPlacementType.FreePlacement, panelevel, panelevel)
	    {
		    Left = left;
		    Top = top;
		    Bottom = bottom;
		    Right = right;
	    }

        /// <summary>
        /// This is the preferred way to initialize the hosted control. It will take into account the borders set in the paint program, compared to what the client sees and thereby giving X and Y as the actually available space for placement
        /// </summary>
        /// <param name="formToAddUserControlTo">The form where we want to place the Hosted Control in</param>
        public FreePlacement(SBO.UI.B1Form formToAddUserControlTo, int left, int top, int bottom, int right, int panelevel = 0)
            : base(DotNetUserControlPlacementType.FreePlacement, panelevel, panelevel)
        {
            // Fixed totals of 38 and 16 are compared with the form's actual frame sizes; for
            // example a height minus client height of 30 adds 8 to Bottom.
            var bottomBorder = 38 - (formToAddUserControlTo.Height - formToAddUserControlTo.ClientHeight);
            var rightBorder = 16 - (formToAddUserControlTo.Width - formToAddUserControlTo.ClientWidth);

            Left = left;
            Top = top;
            Bottom = bottom + bottomBorder;
            Right = right + rightBorder;
        }
    }

    /// <summary>
    /// Specifies the placement of a user control within a host.
    /// </summary>
    public abstract class DotNetUserControlPlacement
    {
        internal DotNetUserControlPlacementType PlacementType;

      
        /// <summary>
        /// First pane where the control should be displayed. If 0, the control will be shown in all panes starting with 0.
        /// </summary>
        public int FromPane { get; set; }

        /// <summary>
        /// Last pane where the control should be displayed. If 0, the control will be shown in all panes from 0 and upwards.
        /// </summary>
        public int ToPane { get; set; }

        internal DotNetUserControlPlacement(DotNetUserControlPlacementType placementType, int fromPane, int toPane)
        {
            PlacementType = placementType;
            FromPane = fromPane;
            ToPane = toPane;
        }
    }
}
