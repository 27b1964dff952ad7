/*
 * Keeps timestamped log lines in memory, then on EndLogging posts them as Base64 with the route ID
 * to a configured URL. StartLogging must run first, because Log adds to a list that only
 * StartLogging creates.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FenvaVia.Logging
{
    class ServerLogger
    {
        /// <summary>
        /// Shared by all callers. It is null until StartLogging runs, and each call to StartLogging
        /// replaces it with an empty list.
        /// </summary>
        static List<String> logs;

        public static void StartLogging()
        {
            logs = new List<String>();
        }

        public static void Log(String log)
        {
            logs.Add(DateTime.Now.ToString("HH.mm.ss.fff") + " " +log);
        }

        public static void Log(String log, params object[] args)
        {
            // Placeholders such as {0} are filled in before the timestamp is added, so stray
            // braces in log make String.Format throw.
            Log(String.Format(log, args));
        }

        public static void EndLogging()
        {
            using (var client = new System.Net.WebClient())
            {
                var values = new NameValueCollection();
                values.Add("log", encode(dump()));
                values.Add("route", ConnectorForm.routeID);

                var url = Properties.Settings.Default.LogURL;

                // A failed upload is only reported, so that the window still closes without a
                // connection.
                try
                {
                    var response = client.UploadValues(url, "POST", values);

                    Console.WriteLine("Response: {0}", Encoding.UTF8.GetString(response));
                }
                catch (System.Net.WebException e)
                {
                    Console.WriteLine("Log upload failed: {0}", e.Message);
                }
            }
        }


        static String dump()
        {
            // Joins lines with CRLF, with no trailing newline.
            return String.Join("\r\n", logs);
        }

        static String encode(string s)
        {
            byte[] encbuff = System.Text.Encoding.UTF8.GetBytes(s);
            return Convert.ToBase64String(encbuff);
        }
    }
}
