namespace TalbeRia.Infrastructure
{
    /// <summary>
    /// Tells whether this component has been initialized by its module, which must happen before
    /// its services are created.
    /// </summary>
    public class ComponentInfo
    {
        public static ComponentInfo Current { get; } = new ComponentInfo();

        public bool IsInitialized { get; internal set; }
    }
}
