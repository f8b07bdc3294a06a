using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Infrastructure.Model;
using System;
using System.Text.RegularExpressions;

namespace TalbeRia.Infrastructure
{
	/// <summary>
	/// Represents the <see cref="ISymbol"/> factory.
	/// </summary>
	/// <seealso cref="ISymbolFactory" />
	public class SymbolFactory : ISymbolFactory
	{
		#region Fields

		/// <summary>
		/// The symbol resolver instance
		/// </summary>
		private ISymbolResolver _symbolResolver;

		/// <summary>
		/// The reg ex
		/// </summary>
		private Regex _regExSymbolInfo;

		/// <summary>
		/// The reg ex from file
		/// </summary>
		private Regex _regExFileSymbol;

		/// <summary>
		/// The reg ex symbol info from database
		/// </summary>
		private Regex _regExSymbolInfoFromDatabase;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SymbolFactory"/> class.
		/// </summary>
		/// <param name="symbolResolver">The symbol resolver.</param>
		public SymbolFactory(ISymbolResolver symbolResolver)
		{
			// This match ignores case. Barcode and TypeName must be one or more letters or digits,
			// and TypeDescription needs at least one character. SVG markup, which SymbolInfo and
			// FileSymbol write, matches too.
			_regExSymbolInfo = new Regex(@"^\s*<|^TalbeRia.Infrastructure.Model.SymbolInfo;Barcode:[0-9A-Za-z]+;TypeName:[0-9A-Za-z]+;TypeDescription:.+$", RegexOptions.IgnoreCase);
			// This match is case-sensitive. Any text after "File:" is accepted, even none.
			_regExFileSymbol = new Regex("^File:.*$");
			// This match is case-sensitive and needs the exact spacing after each separator. The
			// "@<id>" that DatabaseSymbolInfo writes matches too.
			_regExSymbolInfoFromDatabase = new Regex(@"^@[0-9]+$|^TalbeRia.Model.DatabaseSymbol; BarcodeType:.+, LabelType\[[0-9A-Za-z]*,J:;;[0-9A-Za-z-]*,J:\.][0-9A-Za-z]*, LabelTypeDescription:.+$");

			_symbolResolver = symbolResolver;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Creates the symbol.
		/// </summary>
		/// <param name="serialized">The serialized string.</param>
		/// <returns></returns>
		/// <exception cref="System.NotSupportedException">Unsupported serialized format.</exception>
		public ISymbol CreateSymbol(string serialized)
		{
			// A null string makes Regex.IsMatch throw ArgumentNullException before any format is
			// tried. The three prefixes differ, so at most one pattern can match any input.
			if (_regExSymbolInfoFromDatabase.IsMatch(serialized))
			{
				return DatabaseSymbolInfo.FromSerialized(_symbolResolver);
			}
			else if (_regExFileSymbol.IsMatch(serialized))
			{
				return new FileSymbol(serialized);
			}
			if (_regExSymbolInfo.IsMatch(serialized))
			{
				return new SymbolInfo(serialized);
			}

			// Text that fits none of the three patterns, including an empty string, ends here.
			throw new NotSupportedException("Unsupported serialized format.");
		}

		#endregion Methods
	}
}
