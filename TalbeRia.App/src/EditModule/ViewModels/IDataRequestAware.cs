namespace TalbeRia.App.EditModule.ViewModels {
    /// <summary>
    /// This interface is used when a ViewModel relies on the external creator supporting
    /// Interaction between the view model and the creator. This way the ViewModel can be
    /// relatively automatically attached to any creator supporting this interface. The
    /// downside is that only one InteractionRequest can be used at this time.
    /// </summary>
    public interface IDataRequestAware {
        #region Methods

        /// <summary>
        /// This callback will be called as soon as a new DataRequest is assigned the ViewModel.
        /// </summary>
        /// <param name="request">The actual DataRequest</param>
        void OnRequestChanged(DataRequest request);

        /// <summary>
        /// Called right before the <see cref="InteractionRequest"/> raises its
        /// <see cref="InteractionRequest.Completed"/> event
        /// </summary>
        /// <param name="request">The actual DataRequest</param>
        void BeforeFinishInteraction(DataRequest request);

        /// <summary>
        /// This callback is used to check whether closing the creator is currently allowed.
        /// If there returns ANY instance <see cref="false"/>, the creator should support
        /// the user trying to close the creator again.
        /// </summary>
        /// <param name="request">The actual DataRequest</param>
        /// <returns>Returns <see cref="true"/> if the Request can be completed, <see cref="false"/> otherwise</returns>
        bool CanFinishInteraction(DataRequest request);

        #endregion
    }
}
