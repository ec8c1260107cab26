// NinjaTrader's part, played on Windows (WPF doesn't run under Mono): starts the add-on, opens the stand-in Control Center with one connected simulated account.
namespace NinjaTraderHost
{
    public static class Program
    {
        [System.STAThread]
        public static void Main()
        {
            System.Windows.Application pApplication = new System.Windows.Application();
            NinjaTrader.Custom.AddOns.C2PlatformTransmit pAddOn = new NinjaTrader.Custom.AddOns.C2PlatformTransmit();
            pAddOn.setState(NinjaTrader.NinjaScript.State.SetDefaults);
            pAddOn.setState(NinjaTrader.NinjaScript.State.Configure);

            NinjaTrader.Gui.ControlCenter pControlCenter = new NinjaTrader.Gui.ControlCenter();
            pAddOn.windowCreated(pControlCenter);
            pControlCenter.Closed += (o, e) =>
            {
                pAddOn.windowDestroyed(pControlCenter);
                pAddOn.setState(NinjaTrader.NinjaScript.State.Terminated);
            };

            NinjaTrader.Cbi.Account pAccount = new NinjaTrader.Cbi.Account { DisplayName = "Sim101", ConnectionStatus = NinjaTrader.Cbi.ConnectionStatus.Connected };
            NinjaTrader.Cbi.Account.All.Add(pAccount);
            NinjaTrader.Cbi.Account.raiseAccountStatusUpdate(pAccount);
            pApplication.Run(pControlCenter);
        }
    }
}
