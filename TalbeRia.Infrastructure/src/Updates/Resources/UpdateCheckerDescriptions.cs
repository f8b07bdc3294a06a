namespace TalbeRia.Infrastructure.Updates.Resources
{
    /// <summary>
    /// The description of <see cref="Updates.OnLaunchUpdateChecker"/>.
    /// </summary>
    public static class OnLaunchUpdateChecker
    {
        public static string Description => Properties.Resources.ResourceManager.GetString("OnLaunchUpdateChecker_Description");
    }

    /// <summary>
    /// The description of <see cref="Updates.NetworkAvailableUpdateChecker"/>.
    /// </summary>
    public static class NetworkAvailableUpdateChecker
    {
        public static string Description => Properties.Resources.ResourceManager.GetString("NetworkAvailableUpdateChecker_Description");
    }
}
