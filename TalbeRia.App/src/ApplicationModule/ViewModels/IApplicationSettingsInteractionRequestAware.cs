/*
 * Lets a view model set itself up from an application settings request and store the user's
 * changes back into that request.
 */
namespace TalbeRia.App.ApplicationModule.ViewModels
{
	public interface IApplicationSettingsInteractionRequestAware
	{
		void ConfigureFromRequest(ApplicationSettingsInteractionRequest request);

		void StoreUserChanges(ApplicationSettingsInteractionRequest request);
	}
}
