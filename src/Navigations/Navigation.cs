namespace FenvaVia.Navigations
{
    /// <summary>
    /// A device in the list: the name it is shown by, the format its route is downloaded in and
    /// the export method that writes it.
    /// </summary>
    abstract class Navigation
    {
        public abstract ExportMethods.ExportMethod ExportMethod { get; }

        public abstract Format getFormat();

        public abstract string Name { get; }
    }
}
