using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.Shared
{
    /// <summary>
    /// Confirmation that also tells whether the user chose Cancel rather than No.
    /// </summary>
    public interface ICancelableConfirmation : IConfirmation
    {
        bool Canceled { get; set; }
    }
}
