namespace NorvoFen.RuntimeBase.Properties
{
    /// <summary>
    /// Strongly typed access to the strings in Resources.resx (the entries that this part reads).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("NorvoFen.RuntimeBase.Properties.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to VistaDB file was not found on disk! Refusing to connect..
        /// </summary>
        internal static string AdoNetVistaDBQuerier_GetVistaDBFilePathConnectionString_VistaDB_file_was_not_found_ =>
            ResourceManager.GetString("AdoNetVistaDBQuerier_GetVistaDBFilePathConnectionString_VistaDB_file_was_not_found_", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Tried {0} times with same file path base &apos;{1}&apos;. Something may be wrong..
        /// </summary>
        internal static string Str_ProducerFileHelper_TriedTooOftenWithSameName =>
            ResourceManager.GetString("Str_ProducerFileHelper_TriedTooOftenWithSameName", Culture);

        /// <summary>
        ///   Looks up a localized string similar to Event handler must be static!.
        /// </summary>
        internal static string WeakEventHandler_VerifyDelegate_MustBeStatic =>
            ResourceManager.GetString("WeakEventHandler_VerifyDelegate_MustBeStatic", Culture);
    }
}
