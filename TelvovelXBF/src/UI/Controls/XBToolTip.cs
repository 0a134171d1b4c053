using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telvovel.XBF.UI.Controls
{
    /// <summary>
    /// Tooltip that is reset on mouse enter so it shows again reliably.
    /// Uses the custom tooltips with xb controls
    /// </summary>
    public class XBToolTip : ToolTip
    {
        public XBToolTip()
            : base()
        {
        }

        public XBToolTip(IContainer components)
            : base(components)
        {
        }

        private void toolTip_MouseEnter(object sender, EventArgs e)
        {
            // Turning Active off and on resets the tooltip so it shows on each entry.
            this.Active = false;
            this.Active = true;
        }

        /// <summary>
        /// Removing the handler first prevents a second subscription when this is called again for
        /// the same control. Only an empty string skips the new handler; null still adds it.
        /// </summary>
        public new void SetToolTip(Control ctl, string caption)
        {
            //first clear any old eventhandlers to ensure there is only ever one active at a time
            ctl.MouseEnter -= toolTip_MouseEnter;
            
            //call the other set method
            base.SetToolTip(ctl, caption);

            //register a new mouseenter event handler 
            if (caption != String.Empty)
                ctl.MouseEnter += toolTip_MouseEnter;
        }

    }
}
