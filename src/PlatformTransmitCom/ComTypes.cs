using System;

namespace PlatformTransmitCom
{
    public enum ResultType
    {
        ALREADY_STARTED = -1,
        SOME_ERROR = 0,
        OK = 1,
        NOT_SENT = 2
    }

    public enum InitializationType
    {
        INITIALIZE_STATE_BEFORE_ASKING,
        INITIALIZE_STATE_AFTER_ASKING
    }

    public enum LogType
    {
        LOG_ORDER_SENT,
        LOG_ORDER_INVALID,
        LOG_INVALID_QUANTITY,
        LOG_PT_MESSAGES,
        LOG_ALREADY_STARTED,
        LOG_INITIALIZATION_USING_PLATFORM_TRANSMIT,
        LOG_INITIALIZATION_KO,
        LOG_PT_VERSION,
        LOG_DEINITIALIZED
    }

    // Same numbers as NinjaTrader's InstrumentType
    public enum COM_InstrumentType
    {
        FUTURE,
        FOREX
    }

    public enum COM_Purpose
    {
        OPEN,
        CLOSE
    }

    public class COM_Order
    {
        public string msAccount;
        public string msExecutionId;
        public string msInstrument;
        public string msOrderId;
        public int meInstrumentType;
        public int meMarketPosition;
        public int meOrderAction;
        public int meOrderType;
        public int mePurpose;
        public int mnPositionQuantity;
        public int mnQuantity;
        public DateTime mnTime;
        public double mdAverageFillPrice;

        public COM_Order Clone()
        {
            return (COM_Order)MemberwiseClone();
        }
    }

    public class COM_Position
    {
        public string msAccount;
        public string msInstrument;
        public int meInstrumentType;
        public int meMarketPosition;
        public int mnQuantity;
        public double mdAveragePrice;
    }
}
