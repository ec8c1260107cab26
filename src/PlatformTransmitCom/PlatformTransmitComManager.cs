using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace PlatformTransmitCom
{
    public class PlatformTransmitComManager
    {
        // ********************** Fields *******************************
        public string msC2APIKey = "";
        public bool mbDoNotShowDialogInitialization;

        internal static string msFilePath;
        private static readonly string[] msOrderActionsNT8 = { "Buy", "BuyToCover", "Sell", "SellShort" };
        private static readonly string[] msMarketPositionsNT8 = { "Flat", "Long", "Short" };

        private int mnSource;
        private string msPlatformVersion;
        private string msSession = Guid.NewGuid().ToString();
        private string msServerAddress = "";
        private int mnSendPositionFailCyclesUntilRetry;
        private int mnPositionCyclesToSkip = 0;
        private bool mbServerNotReached = false;
        private List<string> mpMessages = new List<string>();

        public PlatformTransmitComManager(int nSource, bool bCreateFolder)
        {
            computeFilePath(nSource, bCreateFolder);
            mnSource = nSource;
        }

        public PlatformTransmitComManager(int nSource, string sPlatformVersion, int nSendPositionFailCyclesUntilRetry)
        {
            mnSource = nSource;
            msPlatformVersion = sPlatformVersion;
            mnSendPositionFailCyclesUntilRetry = nSendPositionFailCyclesUntilRetry;
        }

        public static string getVersionFromAssemblyFullName(string s)
        {
            return new System.Reflection.AssemblyName(s).Version.ToString();
        }

        // ********************** Settings (ini file) *******************************

        public static void computeFilePath(int nSource, bool bCreateFolder)
        {
            string sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "C2PlatformTransmit");
            if (bCreateFolder) Directory.CreateDirectory(sFolder);
            msFilePath = Path.Combine(sFolder, "PlatformTransmit" + nSource + ".ini");
        }

        private static Dictionary<string, string> readIniFile()
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            if (!File.Exists(msFilePath)) return p;
            foreach (string s in File.ReadAllLines(msFilePath))
            {
                int n = s.IndexOf('=');
                if (n > 0) p[s.Substring(0, n).Trim()] = s.Substring(n + 1).Trim();
            }
            return p;
        }

        public void getLiteComDataFromIniFile()
        {
            Dictionary<string, string> p = readIniFile();
            string s;
            msC2APIKey = p.TryGetValue("C2APIKey", out s) ? s : "";
            bool.TryParse(p.TryGetValue("DoNotShowDialogInitialization", out s) ? s : "", out mbDoNotShowDialogInitialization);
        }

        public void getComDataFromIniFile()
        {
            getLiteComDataFromIniFile();
            string s;
            msServerAddress = readIniFile().TryGetValue("C2ServerAddress", out s) ? s : "";
        }

        public void setLiteComDataToIniFile()
        {
            Dictionary<string, string> p = readIniFile();
            p["C2APIKey"] = msC2APIKey;
            p["DoNotShowDialogInitialization"] = mbDoNotShowDialogInitialization.ToString();
            File.WriteAllLines(msFilePath, p.Select(pEntry => pEntry.Key + "=" + pEntry.Value));
        }

        // ********************** Requests to C2 *******************************

        private int send(string sRequest, NameValueCollection p)
        {
            mpMessages.Clear();
            mbServerNotReached = false;
            p["apikey"] = msC2APIKey;
            p["session"] = msSession;
            p["platform"] = mnSource + " " + msPlatformVersion;
            try
            {
                using (System.Net.WebClient pClient = new System.Net.WebClient())
                {
                    string[] ps = System.Text.Encoding.UTF8.GetString(pClient.UploadValues(msServerAddress.TrimEnd('/') + "/" + sRequest, p)).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    mpMessages.AddRange(ps.Skip(1));
                    return int.Parse(ps[0]);
                }
            }
            catch (Exception e)
            {
                mbServerNotReached = e is System.Net.WebException;
                mpMessages.Add("C2 server not reached (" + msServerAddress + "): " + e.Message);
                return (int)ResultType.SOME_ERROR;
            }
        }

        public int SendInitialize(int nInitializationType)
        {
            return send("initialize", new NameValueCollection { { "state", ((InitializationType)nInitializationType).ToString() } });
        }

        public int SendDeinitialize()
        {
            return send("deinitialize", new NameValueCollection());
        }

        public int SendOrderData_NT8(COM_Order p)
        {
            return send("order", new NameValueCollection {
                { "purpose", ((COM_Purpose)p.mePurpose).ToString() },
                { "action", msOrderActionsNT8[p.meOrderAction] },
                { "quantity", p.mnQuantity.ToString() },
                { "instrument", p.msInstrument },
                { "account", p.msAccount } });
        }

        public int SendPositionData_NT8(List<string> pAccounts, List<COM_Position> pPositions)
        {
            if (mnPositionCyclesToSkip > 0)
            {
                mnPositionCyclesToSkip--;
                return (int)ResultType.NOT_SENT;
            }
            int n = send("positions", new NameValueCollection {
                { "accounts", string.Join("\n", pAccounts) },
                { "positions", string.Join("\n", pPositions.Select(pPosition => pPosition.msAccount + " " + msMarketPositionsNT8[pPosition.meMarketPosition] + " " + pPosition.mnQuantity + " " + pPosition.msInstrument + " @ " + pPosition.mdAveragePrice)) } });
            if (!mbServerNotReached) return n;
            mnPositionCyclesToSkip = mnSendPositionFailCyclesUntilRetry;
            return (int)ResultType.NOT_SENT;
        }

        // ********************** Log texts *******************************

        public string logToPT(object p, LogType eLogType)
        {
            COM_Order pOrder = p as COM_Order;
            switch (eLogType)
            {
                case LogType.LOG_ORDER_SENT:
                    return "Order sent to C2: " + describe(pOrder);
                case LogType.LOG_ORDER_INVALID:
                    return "Invalid order (quantity not a multiple of a lot) sent to C2: " + describe(pOrder);
                case LogType.LOG_INVALID_QUANTITY:
                    return "Invalid quantity (less than a lot), order not sent to C2: " + describe(pOrder);
                case LogType.LOG_INITIALIZATION_USING_PLATFORM_TRANSMIT:
                    return "C2 PlatformTransmit works now with this C2 API key; the other one was stopped";
                case LogType.LOG_INITIALIZATION_KO:
                    return "C2 PlatformTransmit stops: C2 did not accept the request";
                case LogType.LOG_PT_VERSION:
                    return "C2 PlatformTransmit " + p + " started";
                case LogType.LOG_DEINITIALIZED:
                    return "C2 PlatformTransmit " + p + " deinitialized";
                case LogType.LOG_PT_MESSAGES:
                case LogType.LOG_ALREADY_STARTED:
                default:
                    return string.Concat(mpMessages.Select(s => s + "||"));
            }
        }

        private static string describe(COM_Order p)
        {
            return ((COM_Purpose)p.mePurpose) + " " + msOrderActionsNT8[p.meOrderAction] + " " + p.mnQuantity + " " + p.msInstrument + ", account " + p.msAccount;
        }
    }
}
