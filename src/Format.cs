using FenvaVia.Logging;

namespace FenvaVia
{
    /// <summary>
    /// Output file formats that a navigation can ask for through getFormat.
    /// </summary>
    enum Format
    {
        ITN,
        GPX1_1,
        GPX1_1_BETA,
        GPX1_0,
        KML,
        TAR_GZ
    }

    /// <summary>
    /// How a format is named in the download address and in the device list.
    /// </summary>
    static class FormatMethods
    {
        /// <summary>
        /// The format's name in the download address.
        /// </summary>
        public static string getExtensionString(Format format)
        {
            switch (format)
            {
                case Format.ITN:
                    return "itn";
                case Format.KML:
                    return "kml";
                case Format.TAR_GZ:
                    return "tar.gz";
                default:
                    return "gpx";
            }
        }

        /// <summary>
        /// Appended to "connectorwindows" in the download address, so the server knows which GPX
        /// variant to write; empty for the other formats.
        /// </summary>
        public static string getVersionString(Format format)
        {
            switch (format)
            {
                case Format.GPX1_0:
                    return "1.0";
                case Format.GPX1_1:
                    return "1.1";
                case Format.GPX1_1_BETA:
                    return "1.1beta";
                default:
                    return "";
            }
        }

        /// <summary>
        /// The text in brackets after the device name in the device list.
        /// </summary>
        public static string getDisplayString(Format format)
        {
            switch (format)
            {
                case Format.ITN:
                    return "ITN";
                case Format.GPX1_0:
                    return "GPX 1.0";
                case Format.GPX1_1:
                    return "GPX 1.1";
                case Format.GPX1_1_BETA:
                    return "GPX 1.1 beta";
                case Format.KML:
                    return "KML";
                default:
                    return "TAR.GZ";
            }
        }
    }
}
