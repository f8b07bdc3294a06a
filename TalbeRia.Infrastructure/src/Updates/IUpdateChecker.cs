namespace TalbeRia.Infrastructure.Updates
{
    /// <summary>
    /// Describes a checker that can register with an update service in order to perform
    /// additional update checks. This special type of updater serves the purpose of
    /// implementing additional update with tools such as InnoSetup. It is safe for
    /// different update checkers from different update channels to coexist. Typically
    /// each <see cref="IUpdateChecker"/> should sit in its own DLL.
    /// </summary>
    public interface IUpdateChecker
    {
        /// <summary>
        /// Gets the update checking service this checker is registered with.
        /// </summary>
        IUpdateService Service { get; }

        /// <summary>
        /// Gets the description of the checker.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Registers this checker with the specified update service.
        /// </summary>
        /// <param name="service">The service to register this checking with.</param>
        void Register(IUpdateService service);

        /// <summary>
        /// Removes this checker from its <see cref="IUpdateService"/>.
        /// </summary>
        void Unregister();
    }
}
