/*
 * Forwards WPF routed command queries and executions to an ICommandSink. Setting the CommandSink
 * attached property on a FrameworkElement or FrameworkContentElement walks that element's
 * CommandBindings and gives the sink to every CommandSinkBinding that has none yet. If the element
 * is not loaded yet, the walk waits for its first Loaded event. Each binding then answers
 * CanExecute and Executed by asking the sink, and the sink also decides whether the event is
 * marked handled. A nested adapter hides the difference between the two element kinds.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace TalbeRia.Infrastructure.Commands
{
	/// <summary>
	/// A command binding that delegates the chosen command back to the given command sink.
	/// </summary>
	public class CommandSinkBinding : CommandBinding
	{
		/// <summary>
		/// Attached property for registering the command sink in a visual tree.
		/// </summary>
		public static readonly DependencyProperty CommandSinkProperty = DependencyProperty.RegisterAttached("CommandSink",
			typeof(ICommandSink), typeof(CommandSinkBinding), new UIPropertyMetadata(null, CommandSinkPropertyChanged));

		/// <summary>
		/// Stays null until assigned once; while null, both handlers report false and leave the
		/// event unhandled.
		/// </summary>
		private ICommandSink _commandSink;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CommandSinkBinding()
		{
			CanExecute += OnCanExecute;
			Executed += OnExecuted;
		}

		/// <summary>
		/// Gets/sets the command sink to delegate commands to.
		/// </summary>
		public ICommandSink CommandSink
		{
			get => _commandSink;

			set
			{
				if (value == null)
					throw new ArgumentNullException(nameof(value));

				// A sink can be set only once. InitCommandBindings assigns only where this is
				// still null, so existing sinks are never replaced.
				if (_commandSink != null)
					throw new InvalidOperationException("A command sink has already been set.");

				_commandSink = value;
			}
		}

		/// <summary>
		/// Gets the command sink attached to a given dependency object.
		/// </summary>
		public static ICommandSink GetCommandSink(DependencyObject obj)
		{
			return (ICommandSink) obj.GetValue(CommandSinkProperty);
		}

		/// <summary>
		/// Sets the command sink attached to a given dependency object.
		/// </summary>
		public static void SetCommandSink(DependencyObject obj, ICommandSink value)
		{
			obj.SetValue(CommandSinkProperty, value);
		}

		private static void CommandSinkPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
		{
			var newValue = b.NewValue as ICommandSink;

			// Deferral applies only to framework elements that are not loaded yet. Loaded ones and
			// other objects are handled at once, and other objects reach the ArgumentException
			// below.
			if (!InitCommandBindingsLazily(a, newValue))
				InitCommandBindings(a, newValue);
		}

		private static bool InitCommandBindingsLazily(DependencyObject a, ICommandSink b)
		{
			var adapter = new CommandBindingsAdapter(a);

			if (adapter.IsValid && !adapter.IsLoaded)
			{
				// The handler starts as null so the lambda can refer to itself and unsubscribe. It
				// therefore runs on the first Loaded only, reading the collection as it is at that
				// moment.
				RoutedEventHandler handler = null;
				handler = (c, d) =>
				{
					adapter.Loaded -= handler;

					InitCommandBindings(a, b);
				};

				adapter.Loaded += handler;

				return true;
			}

			return false;
		}

		private static void InitCommandBindings(DependencyObject a, ICommandSink b)
		{
			var cmdBindings = GetCommandBindings(a);

			if (cmdBindings == null)
				throw new ArgumentException("Could not retrieve command bindings from given dependency object.");

			foreach (var obj in cmdBindings)
			{
				// Other binding types are skipped.
				var cmdBinding = obj as CommandSinkBinding;

				if (cmdBinding != null && cmdBinding.CommandSink == null)
					cmdBinding.CommandSink = b;
			}
		}

		private static CommandBindingCollection GetCommandBindings(DependencyObject a)
		{
			var adapter = new CommandBindingsAdapter(a);

			if (!adapter.IsValid)
				return null;

			return adapter.CommandBindings;
		}

		private void OnExecuted(object a, ExecutedRoutedEventArgs b)
		{
			// Stays false when there is no sink, so routing continues past this binding.
			var markHandled = false;

			_commandSink?.ExecuteCommand(b.Command, b.Parameter, out markHandled);

			b.Handled = markHandled;
		}

		private void OnCanExecute(object a, CanExecuteRoutedEventArgs b)
		{
			var markHandled = false;

			// With no sink, the null-conditional call yields null and ?? turns it into false.
			b.CanExecute = _commandSink?.CanExecuteCommand(b.Command, b.Parameter, out markHandled) ?? false;
			b.Handled = markHandled;
		}

		// Convenience wrapper around a FrameworkElement or a FrameworkContentElement.

		private class CommandBindingsAdapter
		{
			private readonly FrameworkElement _fe;
			private readonly FrameworkContentElement _fce;
			public readonly bool IsValid;

			/// <summary>
			/// An object cannot be both a FrameworkElement and a FrameworkContentElement, so at
			/// most one of these fields is non-null.
			/// </summary>
			public CommandBindingsAdapter(DependencyObject a)
			{
				_fe = a as FrameworkElement;
				_fce = a as FrameworkContentElement;
				IsValid = _fe != null || _fce != null;
			}

			public CommandBindingCollection CommandBindings
			{
				get
				{
					Validate();
					// After Validate, _fce is non-null whenever _fe is null.
					return _fe != null ? _fe.CommandBindings : _fce.CommandBindings;
				}
			}

			public bool IsLoaded
			{
				get
				{
					Validate();
					return _fe != null ? _fe.IsLoaded : _fce.IsLoaded;
				}
			}

			public event RoutedEventHandler Loaded
			{
				add
				{
					Validate();
					if (_fe != null) _fe.Loaded += value; else _fce.Loaded += value;
				}
				remove
				{
					Validate();
					if (_fe != null) _fe.Loaded -= value; else _fce.Loaded -= value;
				}
			}

			private void Validate()
			{
				if (!IsValid)
					throw new InvalidOperationException("Attempt to use an invalid command bindings adapter.");
			}
		}
	}
}
