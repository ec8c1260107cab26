// Stand-in for NinjaTrader 8's Control Center, its menu item and icons, and Core.Globals: what this add-on calls.
namespace NinjaTrader.Gui
{
    public class ControlCenter : System.Windows.Window
    {
        public ControlCenter()
        {
            Title = "Control Center";
            System.Windows.Controls.Menu pMenu = new System.Windows.Controls.Menu();
            pMenu.Items.Add(new NinjaTrader.Gui.Tools.NTMenuItem { Header = "New", Name = "ControlCenterMenuItemNew" });
            Content = pMenu;
        }
    }
}

namespace NinjaTrader.Gui.Tools
{
    public class NTMenuItem : System.Windows.Controls.MenuItem
    {
    }

    public static class Icons
    {
        public static readonly object DrawDot = "\u25CF";
    }
}

namespace NinjaTrader.Core
{
    public static class Globals
    {
        public static readonly string InstallDir = System.AppDomain.CurrentDomain.BaseDirectory;
    }
}
