using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using NinjaTrader.Cbi;
using PlatformTransmitCom;
using PlatformTransmitNT8;
using Xunit;

// The manager as the add-on joins it, against the C2 stand-in; the log is NinjaScript.Log's output
public class PlatformTransmitManagerTests : IDisposable
{
    // ********************** Fields *******************************
    private const string KEY = "C2-TEST-KEY";
    private static readonly int mnPort = freePort();
    private readonly StringWriter mpOutput = new StringWriter();
    private readonly TextWriter mpSyncOutput;
    private readonly TextWriter mpConsole = Console.Out;
    private PlatformTransmitManager mpManager;

    static PlatformTransmitManagerTests()
    {
        // A settings file of the tests' own, never the user's
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "C2PlatformTransmit.Tests." + Guid.NewGuid()));
        startServer(mnPort);
        // Mono can't load C2PlatformTransmit (WPF fields): the first call that names it fails once, not again
        try { new PlatformTransmitManager().checkIfPlannedStopIsNeeded(false); } catch (TypeLoadException) { }
    }

    public PlatformTransmitManagerTests()
    {
        mpSyncOutput = TextWriter.Synchronized(mpOutput);
        Console.SetOut(mpSyncOutput);
        Account.All.Clear();
    }

    public void Dispose()
    {
        if (mpManager != null)
        {
            mpManager.stopTimers();
            mpManager.removeCallbacks();
        }
        Console.SetOut(mpConsole);
    }

    // ********************** Helpers *******************************

    private static int freePort()
    {
        TcpListener pListener = new TcpListener(IPAddress.Loopback, 0);
        pListener.Start();
        int n = ((IPEndPoint)pListener.LocalEndpoint).Port;
        pListener.Stop();
        return n;
    }

    private static void startServer(int nPort)
    {
        new Thread(() => C2Server.Program.Main(new string[] { nPort.ToString(), KEY })) { IsBackground = true }.Start();
        for (int n = 0; n < 50; n++)
        {
            try { new TcpClient("127.0.0.1", nPort).Close(); return; }
            catch (SocketException) { Thread.Sleep(100); }
        }
    }

    // What PlatformTransmitManager(C2PlatformTransmit) does, with the settings file pointing at the stand-in
    private PlatformTransmitManager newManager(string sKey, int nPort, bool bDoNotShowDialog = false, int nFailCycles = 15)
    {
        PlatformTransmitComManager.computeFilePath(PlatformTransmitManager.mnSource, true);
        File.WriteAllText(PlatformTransmitComManager.msFilePath, "C2ServerAddress=http://127.0.0.1:" + nPort + "/\n");
        mpManager = new PlatformTransmitManager();
        mpManager.mnSendPositionFailCyclesUntilRetry = nFailCycles;
        mpManager.mpComManager = new PlatformTransmitComManager(PlatformTransmitManager.mnSource, "8.0.0.0", mpManager.mnSendPositionFailCyclesUntilRetry);
        mpManager.mpComManager.getComDataFromIniFile();
        mpManager.mpComManager.msC2APIKey = sKey;
        mpManager.mpComManager.mbDoNotShowDialogInitialization = bDoNotShowDialog;
        mpManager.mpComManager.setLiteComDataToIniFile();
        return mpManager;
    }

    // What C2PlatformTransmit.startPlatformTransmit does
    private void startManager()
    {
        newManager(KEY, mnPort).sendInitialization();
        mpManager.startTimers();
        mpManager.addCallbacks();
    }

    private static Account account(string sName, ConnectionStatus eStatus = ConnectionStatus.Connected)
    {
        Account pAccount = new Account { DisplayName = sName, ConnectionStatus = eStatus };
        Account.All.Add(pAccount);
        return pAccount;
    }

    private static Instrument instrument(InstrumentType eType)
    {
        return new Instrument { FullName = eType == InstrumentType.Forex ? "EURUSD" : "ES 12-26", MasterInstrument = new MasterInstrument { InstrumentType = eType } };
    }

    private static void fill(Account pAccount, string sOrderId, OrderAction eAction, int nQuantity, bool bIsEntry, bool bIsExit,
        int nPosition = 0, InstrumentType eType = InstrumentType.Future, OrderState eState = OrderState.Filled)
    {
        pAccount.raiseExecutionUpdate(new ExecutionEventArgs
        {
            ExecutionId = "E" + sOrderId,
            Time = DateTime.Now,
            Execution = new Execution
            {
                Account = pAccount, IsEntry = bIsEntry, IsExit = bIsExit, Position = nPosition, Instrument = instrument(eType),
                Order = new Order { OrderId = sOrderId, OrderState = eState, OrderAction = eAction, Quantity = nQuantity }
            }
        });
    }

    private string output()
    {
        lock (mpSyncOutput) return mpOutput.ToString();
    }

    private void waitFor(string s)
    {
        for (int n = 0; n < 100 && !output().Contains(s); n++) Thread.Sleep(50);
        Assert.Contains(s, output());
    }

    // ********************** Transmitting *******************************

    [Fact]
    public void start_savesTheKeyForTheDialogAndOpensASession()
    {
        newManager(KEY, mnPort, true).sendInitialization();

        PlatformTransmitComManager pDialogSettings = new PlatformTransmitComManager(PlatformTransmitManager.mnSource, true);
        pDialogSettings.getLiteComDataFromIniFile();
        Assert.Equal(KEY, pDialogSettings.msC2APIKey);
        Assert.True(pDialogSettings.mbDoNotShowDialogInitialization);
        Assert.Contains("C2ServerAddress=", File.ReadAllText(PlatformTransmitComManager.msFilePath));
        Assert.Contains("INITIALIZE " + KEY, output());
        Assert.Matches("Information: C2 PlatformTransmit .*started", output());
    }

    [Fact]
    public void filledOrders_goToC2AsSignals_reversalSplitIntoCloseAndOpen()
    {
        Account pAccount = account("Sim101");
        startManager();

        fill(pAccount, "1", OrderAction.Buy, 2, true, false);
        waitFor("SIGNAL " + KEY + " OPEN Buy 2 ES 12-26 account Sim101");
        Assert.Contains("Information: Order sent to C2: OPEN Buy 2 ES 12-26", output());
        Assert.Contains("Information: Signal received: OPEN Buy 2 ES 12-26", output());

        fill(pAccount, "2", OrderAction.Sell, 5, true, true, -3);
        waitFor("SIGNAL " + KEY + " OPEN Sell 3 ES 12-26");
        Assert.InRange(output().IndexOf("SIGNAL " + KEY + " CLOSE Sell 2 ES 12-26"), 0, output().IndexOf("OPEN Sell 3"));
    }

    [Fact]
    public void partFillsAndRepeatedOrders_areNotSent()
    {
        Account pAccount = account("Sim101");
        startManager();

        fill(pAccount, "1", OrderAction.Buy, 4, true, false, 0, InstrumentType.Future, OrderState.PartFilled);
        fill(pAccount, "2", OrderAction.Buy, 2, true, false);
        waitFor("SIGNAL " + KEY + " OPEN Buy 2");
        fill(pAccount, "2", OrderAction.Buy, 7, true, false);
        fill(pAccount, "3", OrderAction.Sell, 2, false, true);
        waitFor("SIGNAL " + KEY + " CLOSE Sell 2");

        Assert.DoesNotContain("OPEN Buy 4", output());
        Assert.DoesNotContain("OPEN Buy 7", output());
    }

    [Fact]
    public void forexOrders_underALotRefused_notAMultipleLoggedInvalid()
    {
        Account pAccount = account("Sim101");
        startManager();

        fill(pAccount, "1", OrderAction.Buy, 5000, true, false, 0, InstrumentType.Forex);
        fill(pAccount, "2", OrderAction.Buy, 15000, true, false, 0, InstrumentType.Forex);
        waitFor("SIGNAL " + KEY + " OPEN Buy 15000 EURUSD");

        Assert.Contains("Information: Invalid quantity (less than a lot), order not sent to C2: OPEN Buy 5000 EURUSD", output());
        Assert.DoesNotContain("SIGNAL " + KEY + " OPEN Buy 5000", output());
        Assert.Contains("Information: Invalid order (quantity not a multiple of a lot) sent to C2: OPEN Buy 15000 EURUSD", output());
    }

    [Fact]
    public void positions_ofConnectedAccountsOnly()
    {
        account("Sim101").Positions.Add(new Position { Instrument = instrument(InstrumentType.Future), MarketPosition = MarketPosition.Long, Quantity = 2, AveragePrice = 4500 });
        account("Sim102", ConnectionStatus.Disconnected).Positions.Add(new Position { Instrument = instrument(InstrumentType.Future), MarketPosition = MarketPosition.Short, Quantity = 1, AveragePrice = 4400 });
        newManager(KEY, mnPort).sendInitialization();

        mpManager.sendPositions();

        Assert.Contains("POSITIONS " + KEY + " accounts [Sim101] Sim101 Long 2 ES 12-26 @ 4500", output());
        Assert.DoesNotContain("Sim102", output());
    }

    [Fact]
    public void callbacks_followAccountsThatConnectAndDisconnect()
    {
        Account pLeaving = account("Sim101");
        Account pComing = account("Sim102", ConnectionStatus.Disconnected);
        startManager();

        pLeaving.ConnectionStatus = ConnectionStatus.Disconnected;
        pComing.ConnectionStatus = ConnectionStatus.Connected;
        mpManager.addCallbacks();
        fill(pLeaving, "1", OrderAction.Buy, 1, true, false);
        fill(pComing, "2", OrderAction.Buy, 2, true, false);

        waitFor("SIGNAL " + KEY + " OPEN Buy 2 ES 12-26 account Sim102");
        Assert.DoesNotContain("account Sim101", output());
    }

    [Fact]
    public void stop_endsTheSessionAndTheCallbacks()
    {
        Account pAccount = account("Sim101");
        startManager();

        mpManager.stopTimers();
        mpManager.removeCallbacks();
        mpManager.sendDeinitialization();
        fill(pAccount, "1", OrderAction.Buy, 1, true, false);

        Assert.Empty(mpManager.mpUpdatedExecutionsData);
        Assert.Contains("DEINITIALIZE " + KEY, output());
        Assert.Matches("Information: C2 PlatformTransmit .*deinitialized", output());
    }

    [Fact]
    public void exceptionInACallback_isLoggedAsAnError()
    {
        Account pAccount = account("Sim101");
        newManager(KEY, mnPort).addCallbacks(); // timers not started: the execution callback throws

        fill(pAccount, "1", OrderAction.Buy, 1, true, false);

        Assert.Contains("Error: Object reference not set", output());
    }

    // ********************** Errors *******************************

    [Fact]
    public void unknownKey_givesSomeError_andPlansAStop()
    {
        newManager("UNKNOWN-KEY", mnPort);

        Assert.Equal((int)ResultType.SOME_ERROR, mpManager.mpComManager.SendInitialize((int)InitializationType.INITIALIZE_STATE_AFTER_ASKING));
        typeof(PlatformTransmitManager).GetMethod("manageAndSendPositions", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(mpManager, null);
        Assert.True(mpManager.checkIfPlannedStopIsNeeded(true));
    }

    [Fact]
    public void secondInitializeForTheKey_makesTheFirstLogAlreadyStarted()
    {
        PlatformTransmitManager pFirst = newManager(KEY, mnPort);
        pFirst.sendInitialization();
        newManager(KEY, mnPort).sendInitialization();

        pFirst.sendPositions();

        Assert.Contains("Information: Another PlatformTransmit took over this C2 API key", output());
    }

    [Fact]
    public void unreachableServer_positionSendsSkippedForTheSetCycles_thenTriedAgain()
    {
        int nPort = freePort();
        account("Sim101");
        newManager(KEY, nPort, false, 2);

        mpManager.sendPositions();
        startServer(nPort);
        mpManager.sendInitialization();
        mpManager.sendPositions();
        mpManager.sendPositions();
        Assert.DoesNotContain("POSITIONS", output());

        mpManager.sendPositions();
        Assert.Contains("POSITIONS " + KEY + " accounts [Sim101]", output());
    }
}
