namespace TalbeRia.App
{
    /// <summary>
    /// Navigation parameter keys shared by the screens that open a label and the screens that
    /// receive it: the editor and print preview read the label under LabelTemplate.
    /// </summary>
    public static class NavPayload
    {
        /// <summary>
        /// An exception the start view shows as an error notification.
        /// </summary>
        public static readonly string NotificationException = "NotificationException";

        public static readonly string LabelTemplate = "label";

        /// <summary>
        /// Where the label came from.
        /// </summary>
        public static readonly string LabelTemplateSource = "Source";
    }
}
