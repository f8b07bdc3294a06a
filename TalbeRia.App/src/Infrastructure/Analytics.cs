namespace TalbeRia.App.Infrastructure
{
    /// <summary>
    /// Screen names reported to the tracker, and the embedded release notes with the names of
    /// their elements.
    /// </summary>
    public static class Analytics
    {
        public static readonly string Screen_Welcome = "Welcome";

        /// <summary>
        /// Manifest resource name of the release notes: releases, each with a latest flag and
        /// its content.
        /// </summary>
        public static readonly string VersionChangeLog = "TalbeRia.App.Resources.ReleaseNotes.xml";

        public static readonly string Release = "release";

        public static readonly string Latest = "latest";

        public static readonly string Content = "content";
    }
}
