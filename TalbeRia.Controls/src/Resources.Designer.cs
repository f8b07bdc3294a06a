namespace TalbeRia.Controls
{
    /// <summary>
    ///   The rich text item's menu texts and the texts of its document, from Resources.resx.
    /// </summary>
    // Strongly typed like a ResGen class, over Resources.resx.
    internal class Resources
    {
        private static readonly global::System.Resources.ResourceManager ResourceManager =
            new global::System.Resources.ResourceManager("TalbeRia.Controls.Resources", typeof(Resources).Assembly);

        /// <summary>
        ///   Looks up a localized string similar to Convert to Scalable Text.
        /// </summary>
        internal static string ConvertToRichTextMenu
        {
            get
            {
                return ResourceManager.GetString("ConvertToRichTextMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        internal static string CopyMenu
        {
            get
            {
                return ResourceManager.GetString("CopyMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cut.
        /// </summary>
        internal static string CutMenu
        {
            get
            {
                return ResourceManager.GetString("CutMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string DeleteMenu
        {
            get
            {
                return ResourceManager.GetString("DeleteMenu");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Exit Edit Mode.
        /// </summary>
        internal static string MakeNonEditableMenu
        {
            get
            {
                return ResourceManager.GetString("MakeNonEditableMenu");
            }
        }

        /// <summary>
        ///   The document texts: the paragraph style name and the overflow icon.
        /// </summary>
        internal static class Localization
        {
            /// <summary>
            ///   Looks up a localized string similar to Paragraph Style.
            /// </summary>
            internal static string TxtStyleName
            {
                get
                {
                    return ResourceManager.GetString("TxtStyleName");
                }
            }

            /// <summary>
            ///   Looks up a localized string similar to the path markup of the overflow warning icon.
            /// </summary>
            internal static string TxtWarningIconSvg
            {
                get
                {
                    return ResourceManager.GetString("TxtWarningIconSvg");
                }
            }
        }
    }
}
