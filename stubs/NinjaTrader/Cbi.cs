// Stand-in for NinjaTrader 8's Cbi (accounts, executions, orders, instruments, positions): what this add-on reads, plus the host side that raises the events.
using System;
using System.Collections.Generic;

namespace NinjaTrader.Cbi
{
    public enum ConnectionStatus { Connected, Disconnected }
    public enum OrderState { Filled, PartFilled }
    public enum OrderAction { Buy, BuyToCover, Sell, SellShort }
    public enum OrderType { Market }
    public enum MarketPosition { Flat, Long, Short }
    public enum InstrumentType { Future, Forex }
    public enum LogLevel { Information, Error }

    public class MasterInstrument
    {
        public InstrumentType InstrumentType { get; set; }
    }

    public class Instrument
    {
        public string FullName { get; set; }
        public MasterInstrument MasterInstrument { get; set; }
    }

    public class Order
    {
        public string OrderId { get; set; }
        public OrderState OrderState { get; set; }
        public OrderAction OrderAction { get; set; }
        public OrderType OrderType { get; set; }
        public int Quantity { get; set; }
    }

    public class Execution
    {
        public Account Account { get; set; }
        public Instrument Instrument { get; set; }
        public Order Order { get; set; }
        public bool IsEntry { get; set; }
        public bool IsExit { get; set; }
        public int Position { get; set; }
    }

    public class ExecutionEventArgs : EventArgs
    {
        public Execution Execution { get; set; }
        public string ExecutionId { get; set; }
        public MarketPosition MarketPosition { get; set; }
        public DateTime Time { get; set; }
    }

    public class Position
    {
        public Instrument Instrument { get; set; }
        public MarketPosition MarketPosition { get; set; }
        public int Quantity { get; set; }
        public double AveragePrice { get; set; }
    }

    public class AccountStatusEventArgs : EventArgs
    {
        public Account Account { get; set; }
    }

    public class Account
    {
        public static readonly List<Account> All = new List<Account>();
        public static event EventHandler<AccountStatusEventArgs> AccountStatusUpdate;

        public string DisplayName { get; set; }
        public ConnectionStatus ConnectionStatus { get; set; }
        public List<Position> Positions { get; } = new List<Position>();
        public event EventHandler<ExecutionEventArgs> ExecutionUpdate;

        // ********************** Host side *******************************

        public void raiseExecutionUpdate(ExecutionEventArgs p)
        {
            if (ExecutionUpdate != null) ExecutionUpdate(this, p);
        }

        public static void raiseAccountStatusUpdate(Account p)
        {
            if (AccountStatusUpdate != null) AccountStatusUpdate(p, new AccountStatusEventArgs { Account = p });
        }
    }
}
