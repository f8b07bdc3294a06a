/*
 * A Prism confirmation that carries a PrinterSettings object between the requester and the view
 * that handles the request.
 */
using System.Drawing.Printing;
using Prism.Interactivity.InteractionRequest;

namespace TalbeRia.Shared
{
    public class PrinterSettingsInteractionRequest : Confirmation
    {
        private PrinterSettings _settings;

        public PrinterSettings Settings
        {
            get => _settings;
            set => _settings = value;
        }
    }
}
