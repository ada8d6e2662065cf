/*
 * Groups a header section and one reference to each root collection of the customization data. All
 * are public and start null, so a caller sets only the roots it reads. The image dictionary alone
 * starts empty, so entries keyed by string can be added at once.
 */
using System;
using System.Collections.Generic;
using ZcUd;

namespace WelroVex.ManifestHandlers
{
    public class CuiTreeNodeList
    {
        public CuiTreeNodeList()
        {
        }

        public CustSection cui_Header=null;
        public RibbonRoot cui_RibbonRoot = null;
        public ToolbarRoot cui_ToolbarRoot = null;
        public AcceleratorRoot cui_AcceleratorRoot = null;
        public QuickAccessToolbarRoot cui_QuickAccessToolbarRoot = null;
        public PopMenuRoot cui_PopMenuRoot = null;
        public ImageMenuRoot cui_ImageMenuRoot = null;
        public WorkspaceRoot cui_WorkspaceRoot = null;
        public MenuGroup cui_MenuGroup = null;
        public ToolboxRoot cui_ToolboxRoot = null;
        public Dictionary<String,System.Drawing.Image> cui_MenuGroup_image = new Dictionary<string, System.Drawing.Image>();
    }
}
