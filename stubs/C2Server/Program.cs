// Stand-in for the Collective2 PlatformTransmit server: on 127.0.0.1, port and accepted C2 API keys from the command line; one session per key; prints each request it takes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace C2Server
{
    public class Program
    {
        // ********************** Fields *******************************
        private List<string> mpKeys;
        private Dictionary<string, string> mpSessions = new Dictionary<string, string>();

        public static void Main(string[] p)
        {
            HttpListener pListener = new HttpListener();
            pListener.Prefixes.Add("http://127.0.0.1:" + p[0] + "/");
            pListener.Start();
            Program pServer = new Program { mpKeys = p.Skip(1).ToList() };
            Console.WriteLine("C2 stand-in listening on http://127.0.0.1:" + p[0] + "/");
            while (true)
            {
                HttpListenerContext pContext = pListener.GetContext();
                Dictionary<string, string> pForm = new StreamReader(pContext.Request.InputStream).ReadToEnd().Split('&').Select(s => s.Split('='))
                    .ToDictionary(ps => WebUtility.UrlDecode(ps[0]), ps => WebUtility.UrlDecode(ps[1]));
                byte[] pAnswer = System.Text.Encoding.UTF8.GetBytes(pServer.answer(pContext.Request.Url.AbsolutePath.Trim('/'), pForm));
                pContext.Response.OutputStream.Write(pAnswer, 0, pAnswer.Length);
                pContext.Response.Close();
            }
        }

        // Result number on the first line, messages on the lines after it
        private string answer(string sRequest, Dictionary<string, string> p)
        {
            string sKey = p["apikey"], sSession = p["session"], sActiveSession;
            if (!mpKeys.Contains(sKey)) return "0\nUnknown C2 API key";
            bool bActive = mpSessions.TryGetValue(sKey, out sActiveSession);
            if (sRequest == "initialize")
            {
                if (p["state"] == "INITIALIZE_STATE_BEFORE_ASKING" && bActive && sActiveSession != sSession)
                    return "-1\nAnother PlatformTransmit works with this C2 API key";
                mpSessions[sKey] = sSession;
                Console.WriteLine("INITIALIZE " + sKey + " session " + sSession + " platform " + p["platform"]);
                return "1\nC2 session started";
            }
            if (!bActive) return "0\nNo C2 session is open for this C2 API key";
            if (sActiveSession != sSession) return "-1\nAnother PlatformTransmit took over this C2 API key";
            if (sRequest == "order")
            {
                string sSignal = p["purpose"] + " " + p["action"] + " " + p["quantity"] + " " + p["instrument"];
                Console.WriteLine("SIGNAL " + sKey + " " + sSignal + " account " + p["account"]);
                return "1\nSignal received: " + sSignal;
            }
            if (sRequest == "positions")
            {
                string[] psPositions = p["positions"].Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Console.WriteLine("POSITIONS " + sKey + " accounts [" + p["accounts"].Replace("\n", ", ") + "] " + string.Join("; ", psPositions));
                return "1\nPositions received: " + psPositions.Length;
            }
            if (sRequest == "deinitialize")
            {
                mpSessions.Remove(sKey);
                Console.WriteLine("DEINITIALIZE " + sKey + " session " + sSession);
                return "1\nC2 session ended";
            }
            return "0\nUnknown request: " + sRequest;
        }
    }
}
