// Stand-in for the Visual Studio Tools for Office runtime (Microsoft.Office.Tools.Word,
// Microsoft.Office.Tools.Ribbon) and Microsoft.Office.Core, which Word loads add-ins with.
// Only what the add-in names; the host (examples/WordHost or a test) raises Startup and clicks.
using System;

namespace Microsoft.Office.Tools.Word
{
    public class AddInBase
    {
        public event EventHandler Startup;

        public void OnStartup() { if (Startup != null) Startup(this, EventArgs.Empty); }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public class RibbonControlEventArgs : EventArgs { }

    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonButton
    {
        public string Label { get; set; }
        public bool Visible { get; set; } = true;
        public event RibbonControlEventHandler Click;

        public void PerformClick() { if (Click != null) Click(this, new RibbonControlEventArgs()); }
    }
}

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoFalse = 0, msoTrue = -1 }
}
