namespace EvriDex
{
    /// <summary>
    /// Strings shown by the tool bars.
    /// </summary>
    public static class PdeResources
    {
        /// <summary>
        /// Title of the prompt for the port to set as the NT virtual port.
        /// </summary>
        public static string NtPortSet
        {
            // A literal, so the title does not change with culture.
            get { return "Set NT Virtual Port"; }
        }
    }
}
