namespace TalbeRia.Controls
{
    /// <summary>
    ///   The texts of the diagram surface's context menu, from Language.resx.
    /// </summary>
    // Strongly typed like a ResGen class, over Language.resx.
    internal class Language
    {
        private static readonly global::System.Resources.ResourceManager ResourceManager =
            new global::System.Resources.ResourceManager("TalbeRia.Controls.Language", typeof(Language).Assembly);

        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        internal static string DiagramEditViewModel_DELETE
        {
            get
            {
                return ResourceManager.GetString("DiagramEditViewModel_DELETE");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        internal static string DiagramEditViewModel_MENU_Copy
        {
            get
            {
                return ResourceManager.GetString("DiagramEditViewModel_MENU_Copy");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cut.
        /// </summary>
        internal static string DiagramEditViewModel_MENU_Cut
        {
            get
            {
                return ResourceManager.GetString("DiagramEditViewModel_MENU_Cut");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        internal static string DiagramEditViewModel_MENU_Group
        {
            get
            {
                return ResourceManager.GetString("DiagramEditViewModel_MENU_Group");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        internal static string DiagramEditViewModel_MENU_Paste
        {
            get
            {
                return ResourceManager.GetString("DiagramEditViewModel_MENU_Paste");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Redo.
        /// </summary>
        internal static string DiagramEditViewModel_MENU_Redo
        {
            get
            {
                return ResourceManager.GetString("DiagramEditViewModel_MENU_Redo");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Undo.
        /// </summary>
        internal static string DiagramEditViewModel_MENU_Undo
        {
            get
            {
                return ResourceManager.GetString("DiagramEditViewModel_MENU_Undo");
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ungroup.
        /// </summary>
        internal static string DiagramEditViewModel_MENU_Ungroup
        {
            get
            {
                return ResourceManager.GetString("DiagramEditViewModel_MENU_Ungroup");
            }
        }
    }
}
