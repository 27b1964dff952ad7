/*
 * Downloads a URL to a local path with WebClient, deleting any file already at that path first and
 * sending a fixed User-Agent header.
 */
using FenvaVia.Logging;
using System;
using System.Net;
using Newtonsoft.Json.Linq;
using System.IO;

namespace FenvaVia.API
{
    class Downloader
    {
        public static void DownloadFile(String fromURL, String toLocation)
        {
            using (WebClient wc = new WebClient())
            {
                ServerLogger.Log("Downloading {0} to {1}", fromURL, toLocation);
                if (File.Exists(toLocation))
                {
                    File.Delete(toLocation);
                }
                wc.Headers["User-Agent"] = "FenvaVia";
                // Blocks until the transfer ends; nothing here catches errors, so a failed
                // download reaches the caller.
                wc.DownloadFile(
                    // Param1 = Link of file
                    fromURL,
                    // Param2 = Path to save
                    toLocation
                );
            }
        }
    }
}
