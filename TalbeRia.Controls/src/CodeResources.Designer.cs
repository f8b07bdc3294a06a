namespace TalbeRia.Controls
{
    /// <summary>
    ///   The shape and barcode items' menu texts and undo names, from CodeResources.resx.
    /// </summary>
    // Strongly typed like a ResGen class, over CodeResources.resx.
    internal class CodeResources
    {
        private static readonly global::System.Resources.ResourceManager ResourceManager =
            new global::System.Resources.ResourceManager("TalbeRia.Controls.CodeResources", typeof(CodeResources).Assembly);

        /// <summary>
        ///   Looks up a localized string similar to Border thickness.
        /// </summary>
        internal static string BorderThickness
        {
            get
            {
                return ResourceManager.GetString("BorderThickness");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change color.
        /// </summary>
        internal static string ChangeForeground
        {
            get
            {
                return ResourceManager.GetString("ChangeForeground");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        internal static string Copy
        {
            get
            {
                return ResourceManager.GetString("Copy");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cut.
        /// </summary>
        internal static string Cut
        {
            get
            {
                return ResourceManager.GetString("Cut");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string Delete
        {
            get
            {
                return ResourceManager.GetString("Delete");
            }
        }
    }
}
