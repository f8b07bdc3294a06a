/*
 * Tests the OK and Cancel commands of a cancellable popup view model through a subclass that
 * records each hook call in Steps. The assertions therefore check both the outcome on the request
 * and the order in which the hooks ran. Open builds the view model, wires FinishInteraction to
 * record "closed", and hands it a CancelableConfirmation through IInteractionRequestAware, which
 * records "request".
 */
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Interactivity.InteractionRequest;
using TalbeRia.Shared;
using Xunit;

namespace TalbeRia.Tests.Shared
{
    /// <summary>
    /// The OK and Cancel of the popup view models (NotificationViewModelBase and
    /// CancellableNotificationViewModelBase), as a popup action drives them.
    /// </summary>
    public class PopupViewModelTests
    {
        private class PopupViewModel : CancellableNotificationViewModelBase<CancelableConfirmation>
        {
            /// <summary>
            /// Returned by CanFinishInteraction; setting it to false makes both OK and Cancel
            /// refuse to finish, as the second test checks.
            /// </summary>
            public bool AllowFinish = true;
            public readonly List<string> Steps = new List<string>();

            protected override bool CanFinishInteraction(CancelableConfirmation request) => AllowFinish;

            protected override void BeforeFinishInteraction(CancelableConfirmation request) => Steps.Add("before");

            protected override void OnRequestChanged(CancelableConfirmation newNotification) => Steps.Add("request");
        }

        private static (PopupViewModel, CancelableConfirmation) Open()
        {
            var viewModel = new PopupViewModel();
            // Wired before the notification is assigned; the tests expect it to run last, after
            // BeforeFinishInteraction.
            viewModel.FinishInteraction = () => viewModel.Steps.Add("closed");
            var request = new CancelableConfirmation();
            ((IInteractionRequestAware)viewModel).Notification = request;
            return (viewModel, request);
        }

        [Fact]
        public void OkConfirmsTheRequestAndClosesThePopup()
        {
            var (viewModel, request) = Open();

            viewModel.OkCommand.Execute(null);

            Assert.True(request.Confirmed);
            // The order shows the request was set on opening, then BeforeFinishInteraction ran,
            // and only then was the popup closed.
            Assert.Equal(new[] { "request", "before", "closed" }, viewModel.Steps);
        }

        [Fact]
        public void ARefusedFinishKeepsThePopupOpenAndTheRequestUnconfirmed()
        {
            var (viewModel, request) = Open();
            viewModel.AllowFinish = false;

            viewModel.OkCommand.Execute(null);
            Assert.False(request.Confirmed);

            viewModel.CancelCommand.Execute(null);
            Assert.False(request.Confirmed);

            // Only the opening step remains, so a refused finish runs neither
            // BeforeFinishInteraction nor FinishInteraction, whether from OK or from Cancel.
            Assert.Equal(new[] { "request" }, viewModel.Steps);
        }

        [Fact]
        public void ANotificationOfAnotherTypeLeavesTheRequestAsItWas()
        {
            var (viewModel, _) = Open();

            ((IInteractionRequestAware)viewModel).Notification = new Confirmation();

            // A plain Confirmation is not a CancelableConfirmation, so OnRequestChanged is not
            // called again and no second "request" step appears.
            Assert.Equal(new[] { "request" }, viewModel.Steps);
        }
    }
}
