namespace TalbeRia.Controls
{
    /// <summary>
    /// Looks up the text items' menu texts and undo names by key, from LocalizationManager.resx;
    /// an unknown key gives null.
    /// </summary>
    internal static class LocalizationManager
    {
        private static readonly System.Resources.ResourceManager resourceManager =
            new System.Resources.ResourceManager("TalbeRia.Controls.LocalizationManager", typeof(LocalizationManager).Assembly);

        public static string GetString(string key)
        {
            return resourceManager.GetString(key);
        }
    }
}
