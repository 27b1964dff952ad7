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
}
