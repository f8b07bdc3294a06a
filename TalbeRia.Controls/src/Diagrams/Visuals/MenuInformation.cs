/*
 * Holds the text, command and enabled flag for one menu entry; IsEnabled starts true in both
 * constructors, because the two-argument one chains to the parameterless one.
 */
using System.Windows.Input;

namespace TalbeRia.Controls.Diagrams.Visuals
{
	public class MenuInformation
	{
		private string m_text;
		private ICommand m_command;
		private bool m_isEnabled;
		
		public MenuInformation()
		{
			IsEnabled = true;
		}

		public MenuInformation(string text, ICommand command) : this()
		{
			Text = text;
			Command = command;
		}

		public string Text
		{
			get => m_text;
			set => m_text = value;
		}

		public ICommand Command
		{
			get => m_command;
			set => m_command = value;
		}

		public bool IsEnabled
		{
			get => m_isEnabled;
			set => m_isEnabled = value;
		}
	}
}
