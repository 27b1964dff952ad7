/*
 * Common contract: write the file at path to a device, named from toName.
 */
namespace FenvaVia.ExportMethods
{
    abstract class ExportMethod
    {
        public abstract void Export(string path, string toName);
    }
}
