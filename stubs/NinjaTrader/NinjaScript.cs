// Stand-in for NinjaTrader 8's NinjaScript API (add-on base, states, log, extensions): what this add-on calls, plus the host side that plays NinjaTrader.
namespace NinjaTrader.NinjaScript
{
    public enum State
    {
        SetDefaults,
        Configure,
        Terminated
    }

    public abstract class AddOnBase
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public State State { get; private set; }

        protected virtual void OnStateChange() { }
        protected virtual void OnWindowCreated(System.Windows.Window window) { }
        protected virtual void OnWindowDestroyed(System.Windows.Window window) { }

        public void PlaySound(string s)
        {
            if (System.IO.File.Exists(s)) new System.Media.SoundPlayer(s).Play();
        }

        // ********************** Host side *******************************

        public void setState(State p)
        {
            State = p;
            OnStateChange();
        }

        public void windowCreated(System.Windows.Window p)
        {
            OnWindowCreated(p);
        }

        public void windowDestroyed(System.Windows.Window p)
        {
            OnWindowDestroyed(p);
        }
    }

    public static class NinjaScript
    {
        public static void Log(string s, NinjaTrader.Cbi.LogLevel p)
        {
            System.Console.WriteLine(p + ": " + s);
        }
    }

    public static class Extensions
    {
        public static System.Windows.DependencyObject FindFirst(this System.Windows.DependencyObject p, string s)
        {
            System.Windows.FrameworkElement pElement = p as System.Windows.FrameworkElement;
            if (pElement != null && pElement.Name == s) return p;
            foreach (object pChild in System.Windows.LogicalTreeHelper.GetChildren(p))
            {
                System.Windows.DependencyObject pFound = pChild is System.Windows.DependencyObject ? FindFirst((System.Windows.DependencyObject)pChild, s) : null;
                if (pFound != null) return pFound;
            }
            return null;
        }
    }
}
