/*
 * Main application window, maximized as soon as it is built. Its data context is resolved from the
 * container only when the app-started event is published. Closing and maximize/restore actions are
 * passed to other code through the event aggregator. On Windows 8 or later it adds a trigger that
 * runs a toast action for an interaction request. A hidden rich text box is placed in the grid and
 * removed once loaded.
 */
using TalbeRia.App.ViewModels;
using TalbeRia.Controls.Diagrams.Visuals.Telerik;
using TalbeRia.Controls.Utils;
using TalbeRia.Infrastructure.Events;
using TalbeRia.Shared;
using Unity;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace TalbeRia.App
{
	public partial class Shell : Window
	{
		private IEventAggregator _eventAggregator;

		private IUnityContainer _container;

		public Shell(IEventAggregator eventAggregator, IUnityContainer container)
		{
			this.InitializeComponent();
			base.WindowState = WindowState.Maximized;
			this._eventAggregator = eventAggregator;
			this._container = container;
			// Until AppStartedEvent is published the DataContext stays unset, so window bindings
			// have nothing to resolve against.
			this._eventAggregator.GetEvent<AppStartedEvent>().Subscribe(delegate(EventArgs c)
			{
				this.DataContext = this._container.Resolve<ShellViewModel>();
			});
			if (Environment.OSVersion.Version >= Bootstrapper.Windows8Version)
			{
				InteractionRequestTrigger interactionRequestTrigger = new InteractionRequestTrigger();
				// The trigger's source is bound to the path returned by Localization.Get(1410),
				// resolved against the window's DataContext.
				BindingOperations.SetBinding(interactionRequestTrigger, System.Windows.Interactivity.EventTriggerBase.SourceObjectProperty, new Binding(Localization.Get(1410)));
				interactionRequestTrigger.Actions.Add(new ToastAction());
				System.Windows.Interactivity.Interaction.GetTriggers(this).Add(interactionRequestTrigger);
			}
			RadRichTextBox nonVisibleRichTextBox = new RadRichTextBox();
			Telerik.Windows.Controls.RichTextBoxUI.SelectionMiniToolBar selectionMiniToolBar = nonVisibleRichTextBox.SelectionMiniToolBar as Telerik.Windows.Controls.RichTextBoxUI.SelectionMiniToolBar;
			if (selectionMiniToolBar != null)
			{
				// Zero height keeps the selection mini toolbar from taking up space.
				selectionMiniToolBar.Height = 0.0;
			}
			nonVisibleRichTextBox.DataContext = new TelerikParagraphDiagramItem();
			this.MainGrid.Children.Add(nonVisibleRichTextBox);
			// The box stays in the grid only until its first load completes.
			VisualUtils.ExecuteWhenLoaded(nonVisibleRichTextBox, delegate
			{
				this.MainGrid.Children.Remove(nonVisibleRichTextBox);
			});
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Subscribers get the same CancelEventArgs, so setting Cancel there can stop the
			// window from closing.
			this._eventAggregator.GetEvent<AppClosingEvent>().Publish(e);
			base.OnClosing(e);
		}

		private void CommandBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.CloseWindow(this);
		}

		private void Minimize_OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.MinimizeWindow(this);
		}

		private void Maximize_OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.MaximizeWindow(this);
			// Restore publishes false, so subscribers can tell the two states apart.
			this._eventAggregator.GetEvent<MainWindowStateChangeEvent>().Publish(true);
		}

		private void Restore_OnExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.RestoreWindow(this);
			this._eventAggregator.GetEvent<MainWindowStateChangeEvent>().Publish(false);
		}
	}
}
