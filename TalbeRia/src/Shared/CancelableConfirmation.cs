/*
 * Extends Prism's Confirmation with a settable Canceled flag, which MessageBoxAction sets to true
 * when the user answers Cancel.
 */
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.Shared
{
    public class CancelableConfirmation : Confirmation, ICancelableConfirmation
    {
        private bool _canceled;
        
        public bool Canceled
        {
            get => _canceled;
            set => _canceled = value;
        }
    }
}
