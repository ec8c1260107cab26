using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using NinjaTrader.Cbi;
using NinjaTrader.NinjaScript;
using PlatformTransmitCom;

namespace PlatformTransmitNT8
{
    public class PlatformTransmitExecutionData
    {
        public bool mbIsEntry;
        public bool mbIsExit;
        public COM_Order mC2OrderData;
    }

    public class PlatformTransmitManager
    {
        // ********************** Fields *******************************
        internal PlatformTransmitComManager mpComManager;
        internal static int mnSource = 3;

        private NinjaTrader.Custom.AddOns.C2PlatformTransmit mpAddOn;

        private System.Threading.Timer mTimerUpdateExecutionData;
        private System.Threading.Timer mTimerSendPositionData;
        private bool mbOnExecutionUpdate = false;
        private bool mbSendingOrderData = false;
        private bool mbSendingPositionData = false;
        private bool mbForceInterruptedSendOrderData = false;
        private bool mbForceInterruptedSendPositionData = false;
        private string msPTVersion = "";

        internal int mnTimerUpdateExecutionDataCallbackMilliSeconds = 500;
        internal int mnTimerSendPositionDataCallbackMilliSeconds = (2 * 60) * 1000;
        internal int mnSendPositionFailCyclesUntilRetry = 15;
        internal List<PlatformTransmitExecutionData> mpUpdatedExecutionsData = new List<PlatformTransmitExecutionData>();
        internal List<string> mpUpdatedOrdersIds = new List<string>();
        private List<string> mConnectedAccounts = new List<string>();
        
        private bool mbStopPlatformTransmit = false;
        private int mnLotSize = 10000;

        public static System.Windows.Threading.Dispatcher mDispacher = null;

        public PlatformTransmitManager()
        {
        }

        public PlatformTransmitManager(NinjaTrader.Custom.AddOns.C2PlatformTransmit pAddOn)
        {
            PlatformTransmitComManager.computeFilePath(mnSource, true);
            msPTVersion = PlatformTransmitComManager.getVersionFromAssemblyFullName(typeof(PlatformTransmitComManager).Assembly.FullName);
            mpComManager = new PlatformTransmitComManager(mnSource, PlatformTransmitComManager.getVersionFromAssemblyFullName(pAddOn.GetType().BaseType.Assembly.FullName), mnSendPositionFailCyclesUntilRetry);
            mpComManager.getComDataFromIniFile();
            mpComManager.msC2APIKey = pAddOn.msC2APIKey;
            mpComManager.mbDoNotShowDialogInitialization = pAddOn.mbDoNotShowDialogInitialization;
            mpComManager.setLiteComDataToIniFile();
            mpAddOn = pAddOn;
        }

        internal void startTimers()
        {
            mTimerUpdateExecutionData = new System.Threading.Timer(onTimerUpdateExecutionDataCallback, null, Timeout.Infinite, Timeout.Infinite);
            mTimerSendPositionData = new System.Threading.Timer(onTimerSendPositionDataCallback, null, 1 * 1000, mnTimerSendPositionDataCallbackMilliSeconds);
        }

        internal void stopTimers()
        {
            if (mTimerUpdateExecutionData != null) mTimerUpdateExecutionData.Dispose();
            mTimerUpdateExecutionData = null;
            if (mTimerSendPositionData != null) mTimerSendPositionData.Dispose();
            mTimerSendPositionData = null;

            mbForceInterruptedSendOrderData = false;
            mbForceInterruptedSendPositionData = false;
        }

        internal void addCallbacks()
        {
            foreach (Account pAccount in Account.All)
            {
                bool bConnectedAlreadyAdded = mConnectedAccounts.Contains(pAccount.DisplayName);
                if (pAccount.ConnectionStatus == ConnectionStatus.Connected)
                {
                    if (!bConnectedAlreadyAdded)
                    {
                        pAccount.ExecutionUpdate += OnExecutionUpdate; // Subscribe to OnExecutionUpdate events
                        mConnectedAccounts.Add(pAccount.DisplayName);
                    }
                }
                else if (bConnectedAlreadyAdded)
                {
                    pAccount.ExecutionUpdate -= OnExecutionUpdate;
                    mConnectedAccounts.Remove(pAccount.DisplayName);
                }
            }
        }

        internal void removeCallbacks()
        {
            foreach (Account pAccount in Account.All)
            {
                if (mConnectedAccounts.Contains(pAccount.DisplayName))
                {
                    pAccount.ExecutionUpdate -= OnExecutionUpdate;
                    mConnectedAccounts.Remove(pAccount.DisplayName);
                }
            }
        }

        // ********************** Callbacks *******************************

        private void onTimerUpdateExecutionDataCallback(object state)
        {
            try
            {
                sendOrders();
            }
            catch (Exception ex) { showException(ex); }
        }

        private void onTimerSendPositionDataCallback(object state)
        {
            try
            {
                sendPositions();
            }
            catch (SystemException ex) { showException(ex); }
        }

        private void sendOrders()
        {
            if (mbSendingOrderData) return;
            if (mbSendingPositionData)
            {
                mbForceInterruptedSendOrderData = true;
                return;
            }
            mbSendingOrderData = true;

            try { manageExecutions(); }
            catch (Exception) { mbSendingOrderData = false; throw; }

            if (checkIfPlannedStopIsNeeded(true)) return;

            mbSendingOrderData = false;
            lock (mpUpdatedExecutionsData) if (mpUpdatedExecutionsData.Count == 0) mTimerUpdateExecutionData.Change(Timeout.Infinite, Timeout.Infinite);
            if (mbForceInterruptedSendPositionData)
            {
                mbForceInterruptedSendPositionData = false;
                sendPositions();
            }
        }

        internal void sendPositions()
        {
            if (mbSendingPositionData) return;
            if (mbSendingOrderData)
            {
                mbForceInterruptedSendPositionData = true;
                return;
            }
            mbSendingPositionData = true;

            try { manageAndSendPositions(); }
            catch (Exception) { mbSendingPositionData = false; throw; }

            if (checkIfPlannedStopIsNeeded(true)) return;

            mbSendingPositionData = false;
            if (mbForceInterruptedSendOrderData)
            {
                mbForceInterruptedSendOrderData = false;
                sendOrders();
            }
        }

        internal void OnExecutionUpdate(object sender, ExecutionEventArgs e)
        {
            try
            {
                if (e.Execution == null || e.Execution.Order == null) return;
                // OrderState.Filled == Full fill, OrderState.PartFilled == Partial fill
                if (e.Execution.Order.OrderState != OrderState.Filled) return;
                lock (mpUpdatedExecutionsData) if (mpUpdatedOrdersIds.Contains(e.Execution.Order.OrderId)) return;

                PlatformTransmitExecutionData pData = new PlatformTransmitExecutionData();
                pData.mC2OrderData = new COM_Order();
                pData.mbIsEntry = e.Execution.IsEntry;
                pData.mbIsExit = e.Execution.IsExit;
                pData.mC2OrderData.msAccount = e.Execution.Account.DisplayName;
                pData.mC2OrderData.mdAverageFillPrice = 0;
                pData.mC2OrderData.msExecutionId = e.ExecutionId;
                pData.mC2OrderData.msInstrument = e.Execution.Instrument.FullName;
                pData.mC2OrderData.meInstrumentType = (int)e.Execution.Instrument.MasterInstrument.InstrumentType;
                pData.mC2OrderData.meMarketPosition = (int)e.MarketPosition;
                pData.mC2OrderData.meOrderAction = (int)e.Execution.Order.OrderAction;
                pData.mC2OrderData.msOrderId = e.Execution.Order.OrderId;
                pData.mC2OrderData.meOrderType = (int)e.Execution.Order.OrderType;
                pData.mC2OrderData.mnPositionQuantity = e.Execution.Position;
                pData.mC2OrderData.mnQuantity = e.Execution.Order.Quantity;
                pData.mC2OrderData.mnTime = e.Time;

                lock (mpUpdatedExecutionsData)
                {
                    mbOnExecutionUpdate = true;
                    mpUpdatedExecutionsData.Add(pData);
                    mbOnExecutionUpdate = false;
                }
                mTimerUpdateExecutionData.Change(mnTimerUpdateExecutionDataCallbackMilliSeconds, mnTimerUpdateExecutionDataCallbackMilliSeconds);

            } catch (SystemException ex) { showException(ex); }
        }

        // ********************** Send data *******************************

        private void manageExecutions()
        {
            PlatformTransmitExecutionData[] pUpdatedExecutionsData;
            lock (mpUpdatedExecutionsData) pUpdatedExecutionsData = mpUpdatedExecutionsData.ToArray();
            for (int i = 0; i < pUpdatedExecutionsData.Length; i++)
            {
                PlatformTransmitExecutionData pData = pUpdatedExecutionsData[i];
                if (!mpUpdatedOrdersIds.Contains(pData.mC2OrderData.msOrderId))
                {
                    lock (mpUpdatedExecutionsData) mpUpdatedOrdersIds.Add(pData.mC2OrderData.msOrderId);
                    manageAndSendOrder(pData);
                }
            }
            lock (mpUpdatedExecutionsData) if (!mbOnExecutionUpdate) mpUpdatedExecutionsData.RemoveRange(0, pUpdatedExecutionsData.Length);
        }

        private void manageAndSendOrder(PlatformTransmitExecutionData ntExecutionData)
        {
            int nQuantityToEnter = 0;
            int nQuantityToExit = 0;
            int nSendDataResult = (int)ResultType.OK;
            int nModResult = 0;
            string sMessage = "";

            if (ntExecutionData.mbIsEntry && (!ntExecutionData.mbIsExit))
            {
                nQuantityToEnter = ntExecutionData.mC2OrderData.mnQuantity;
            }
            else if ((!ntExecutionData.mbIsEntry) && ntExecutionData.mbIsExit)
            {
                nQuantityToExit = ntExecutionData.mC2OrderData.mnQuantity;
            }
            else if (ntExecutionData.mbIsEntry && ntExecutionData.mbIsExit)
            {
                nQuantityToEnter = Math.Abs(ntExecutionData.mC2OrderData.mnPositionQuantity);
                nQuantityToExit = ntExecutionData.mC2OrderData.mnQuantity - Math.Abs(ntExecutionData.mC2OrderData.mnPositionQuantity);
            }

            if (nQuantityToExit != 0)
            {
                COM_Order com_OrderToExit = ntExecutionData.mC2OrderData.Clone();
                if ((com_OrderToExit.meInstrumentType == (int)COM_InstrumentType.FOREX) && (nQuantityToExit < mnLotSize))
                {
                    sMessage = mpComManager.logToPT(com_OrderToExit, LogType.LOG_INVALID_QUANTITY);
                    NinjaTrader.NinjaScript.NinjaScript.Log(sMessage, LogLevel.Information);
                }
                else
                {
                    com_OrderToExit.mnQuantity = nQuantityToExit;
                    if (ntExecutionData.mC2OrderData.meOrderAction == (int)OrderAction.SellShort)
                        com_OrderToExit.mePurpose = (int)COM_Purpose.OPEN;
                    else
                        com_OrderToExit.mePurpose = (int)COM_Purpose.CLOSE;

                    nModResult = 0;
                    if (com_OrderToExit.meInstrumentType == (int)COM_InstrumentType.FOREX)
                        Math.DivRem(nQuantityToExit, mnLotSize, out nModResult);
                    if (nModResult != 0)
                        sMessage = mpComManager.logToPT(com_OrderToExit, LogType.LOG_ORDER_INVALID);
                    else
                        sMessage = mpComManager.logToPT(com_OrderToExit, LogType.LOG_ORDER_SENT);
                    NinjaTrader.NinjaScript.NinjaScript.Log(sMessage, LogLevel.Information);

                    nSendDataResult = mpComManager.SendOrderData_NT8(com_OrderToExit);
                    sMessage = mpComManager.logToPT(null, LogType.LOG_PT_MESSAGES);
                    while (!string.IsNullOrEmpty(sMessage))//loop part of the output
                    {
                        int index = sMessage.IndexOf("||");
                        if (index <= 0) break;
                        NinjaTrader.NinjaScript.NinjaScript.Log(sMessage.Substring(0, index), LogLevel.Information);
                        sMessage = sMessage.Substring(index + 2);
                    }
                    if (nSendDataResult == (int)ResultType.SOME_ERROR)
                    {
                        planToStopPlatform();
                        nQuantityToEnter = 0; //previous quantityToEnter is cancelled too
                    }
                }
            }

            if (nQuantityToEnter != 0)
            {
                COM_Order com_OrderToEnter = ntExecutionData.mC2OrderData.Clone();
                if ((com_OrderToEnter.meInstrumentType == (int)COM_InstrumentType.FOREX) && (nQuantityToEnter < mnLotSize))
                {
                    sMessage = mpComManager.logToPT(com_OrderToEnter, LogType.LOG_INVALID_QUANTITY);
                    NinjaTrader.NinjaScript.NinjaScript.Log(sMessage, LogLevel.Information);
                    return;
                }
                com_OrderToEnter.mnQuantity = nQuantityToEnter;
                if (ntExecutionData.mC2OrderData.meOrderAction == (int)OrderAction.BuyToCover)
                    com_OrderToEnter.mePurpose = (int)COM_Purpose.CLOSE;
                else
                    com_OrderToEnter.mePurpose = (int)COM_Purpose.OPEN;

                nModResult = 0;
                if (com_OrderToEnter.meInstrumentType == (int)COM_InstrumentType.FOREX)
                    Math.DivRem(nQuantityToEnter, mnLotSize, out nModResult);
                if (nModResult != 0)
                    sMessage = mpComManager.logToPT(com_OrderToEnter, LogType.LOG_ORDER_INVALID);
                else
                    sMessage = mpComManager.logToPT(com_OrderToEnter, LogType.LOG_ORDER_SENT);
                NinjaTrader.NinjaScript.NinjaScript.Log(sMessage, LogLevel.Information);

                nSendDataResult = mpComManager.SendOrderData_NT8(com_OrderToEnter);
                sMessage = mpComManager.logToPT(null, LogType.LOG_PT_MESSAGES);
                while (!string.IsNullOrEmpty(sMessage))//loop part of the output
                {
                    int index = sMessage.IndexOf("||");
                    if (index <= 0) break;
                    NinjaTrader.NinjaScript.NinjaScript.Log(sMessage.Substring(0, index), LogLevel.Information);
                    sMessage = sMessage.Substring(index + 2);
                }
                if (nSendDataResult == (int)ResultType.SOME_ERROR)
                {
                    planToStopPlatform();
                }
            }
        }

        private void manageAndSendPositions()
        {
            List<string> listOfAccountsInC2 = new List<string>();
            List<COM_Position> positionsList = new List<COM_Position>();
            COM_Position pComPosition;
            foreach (Account pAccount in Account.All)
            {
                if (pAccount.ConnectionStatus == ConnectionStatus.Connected)
                {
                    foreach (Position pPosition in pAccount.Positions)
                    {
                        pComPosition = new COM_Position();
                        pComPosition.msAccount = pAccount.DisplayName;
                        pComPosition.msInstrument = pPosition.Instrument.FullName;
                        pComPosition.meInstrumentType = (int)pPosition.Instrument.MasterInstrument.InstrumentType;
                        pComPosition.meMarketPosition = (int)pPosition.MarketPosition;
                        pComPosition.mnQuantity = pPosition.Quantity;
                        pComPosition.mdAveragePrice = pPosition.AveragePrice;
                        positionsList.Add(pComPosition);
                    }
                    listOfAccountsInC2.Add(pAccount.DisplayName);
                }
            }
            int nSendDataResult = mpComManager.SendPositionData_NT8(listOfAccountsInC2, positionsList);
            if (nSendDataResult == (int)ResultType.ALREADY_STARTED)
            {
                string sMessage = mpComManager.logToPT(null, LogType.LOG_ALREADY_STARTED);
                while (!string.IsNullOrEmpty(sMessage))//loop part of the output
                {
                    int index = sMessage.IndexOf("||");
                    if (index <= 0) break;
                    NinjaTrader.NinjaScript.NinjaScript.Log(sMessage.Substring(0, index), LogLevel.Information);
                    sMessage = sMessage.Substring(index + 2);
                }
            }
            if (nSendDataResult == (int)ResultType.SOME_ERROR)
            {
                planToStopPlatform();
            }
        }

        // ********************* INITIALIZE AND DEINITIALIZE ************************

        internal void sendInitialization()
        {
            string sMessage= "";
            const bool ASK_USING_PLATFORM_TRANSMIT = false;
            const bool WORK_WITH_CURRENT_PT = true;
            bool bAskModifyFlow = ASK_USING_PLATFORM_TRANSMIT;
            bool bCanContinue = WORK_WITH_CURRENT_PT;
            bool bDelayLogToPT = false;
            int nSendInitResult = 0;

            if (bAskModifyFlow)
            {
                nSendInitResult = mpComManager.SendInitialize((int)InitializationType.INITIALIZE_STATE_BEFORE_ASKING);
                if (nSendInitResult == (int)ResultType.ALREADY_STARTED)
                {
                    string caption = "Platform Transmit";
                    string text = "For this C2 APIKey there is another Platform Transmit working from a different computer.";
                    text += "There cannot be multiple Platform Transmit addons working for the same C2 APIKey.";
                    text += "Do you want to stop the other Platform Transmit and work with the current one?";
                    DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(text, caption, MessageBoxButtons.YesNo);
                    bCanContinue = (dialogResult == DialogResult.Yes);
                    bDelayLogToPT = bCanContinue;
                }
            }

            if (bCanContinue)
            {
                nSendInitResult = mpComManager.SendInitialize((int)InitializationType.INITIALIZE_STATE_AFTER_ASKING);
                if (bDelayLogToPT)
                {
                    sMessage = mpComManager.logToPT(null, LogType.LOG_INITIALIZATION_USING_PLATFORM_TRANSMIT);
                    NinjaTrader.NinjaScript.NinjaScript.Log(sMessage, LogLevel.Information);
                }
            }
            else
            {
                planToStopPlatform();
                sMessage = mpComManager.logToPT(null, LogType.LOG_INITIALIZATION_KO);
                NinjaTrader.NinjaScript.NinjaScript.Log(sMessage, LogLevel.Information);
            }
            sMessage = mpComManager.logToPT(msPTVersion, LogType.LOG_PT_VERSION);
            NinjaTrader.NinjaScript.NinjaScript.Log(sMessage, LogLevel.Information);
        }

        internal void sendDeinitialization()
        {
            mpComManager.SendDeinitialize();
            string sMessage = mpComManager.logToPT(msPTVersion, LogType.LOG_DEINITIALIZED);
            NinjaTrader.NinjaScript.NinjaScript.Log(sMessage, LogLevel.Information);
        }

        // ************************* AUXILIAR ***********************************

        private void planToStopPlatform()
        {
            mbStopPlatformTransmit = true;
        }

        public bool checkIfPlannedStopIsNeeded(bool bLog)
        {
            if (mbStopPlatformTransmit)
            {
                mbStopPlatformTransmit = false;
                if (mpAddOn != null)
                {
                    if (bLog)
                    {
                        string logToPT = mpComManager.logToPT(null, LogType.LOG_INITIALIZATION_KO);
                        NinjaTrader.NinjaScript.NinjaScript.Log(logToPT, LogLevel.Information);
                    }
                    mpAddOn.plannedStopPlatformTransmit();
                }
                return true;
            }
            return false;
        }

        public static void showException(Exception ex) {
            NinjaTrader.NinjaScript.NinjaScript.Log(ex.Message, LogLevel.Error);
        }
    }
}
