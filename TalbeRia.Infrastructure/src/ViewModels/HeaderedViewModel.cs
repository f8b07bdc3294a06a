/*
 * Base view model for navigable screens with a header, supplying back, home and help commands plus
 * help visibility state. OnNavigatedTo captures the region's navigation service, which GoBack
 * needs, while GoHome uses the region manager passed to the constructor. Help content is fetched
 * on the first ShowHelp call and reused afterwards.
 */
using TalbeRia.Infrastructure.Help;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System.Windows.Input;

namespace TalbeRia.Infrastructure.ViewModels
{
	public abstract class HeaderedViewModel : BindableBase, INavigationAware
	{
		private ICommand _backCommand;
		private ICommand _navigateHome;
		private IRegionManager regionManager;
		private IRegionNavigationService NavigationRegionService;
		/// <summary>
		/// Derived classes assign this, and HelpCommand returns null until one does.
		/// </summary>
		protected ICommand _helpCommand;

		private HelpContent _helpContent;
		private bool _isHelpShown;

		public HeaderedViewModel(IRegionManager regionManager)
		{
			this.regionManager = regionManager;

			_backCommand = new DelegateCommand(GoBack);
			_navigateHome = new DelegateCommand(GoHome);
		}

		public ICommand BackCommand => _backCommand;
		public ICommand BrowseHome => _navigateHome;
		public ICommand HelpCommand => _helpCommand;

		protected IRegionNavigationService NavigationService => NavigationRegionService;
		protected IRegionManager RegionManager => regionManager;

		public HelpContent HelpContent
		{
			get => _helpContent;

			set
			{
				_helpContent = value;
				RaisePropertyChanged(nameof(HelpContent));
			}
		}

		public bool IsHelpShown
		{
			get => _isHelpShown;

			set
			{
				_isHelpShown = value;
				RaisePropertyChanged(nameof(IsHelpShown));
			}
		}

		public virtual void OnNavigatedTo(NavigationContext navigationContext)
		{
			NavigationRegionService = navigationContext.NavigationService;
		}

		public virtual bool IsNavigationTarget(NavigationContext navigationContext) => true;
		public virtual void OnNavigatedFrom(NavigationContext navigationContext) { }

		protected virtual void GoBack()
		{
			// Does nothing before the first OnNavigatedTo or when the journal has no earlier
			// entry.
			if (NavigationService?.Journal.CanGoBack == true)
			{
				NavigationService.Journal.GoBack();
			}
		}

		protected virtual void GoHome()
		{
			regionManager.RequestNavigate(RegionNames.MainRegion, ViewNames.StartView);
		}

		protected virtual void ShowHelp(string topic)
		{
			// A null result from the provider leaves help hidden, and the next call asks the
			// provider again.
			if (HelpContent == null)
			{
				HelpContent = HelpProvider.Instance.GetContent(topic);

				if (HelpContent != null)
				{
					IsHelpShown = true;
				}
			}
			else
			{
				IsHelpShown = true;
			}
		}
	}
}
