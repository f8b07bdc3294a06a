// Stand-in for Telerik UI for WPF: RtfFormatProvider (Telerik.Windows.Documents.FormatProviders.Rtf),
// which writes a RadDocument as RTF and reads RTF back. It writes, for each paragraph, its
// alignment, spacing and line spacing, and for each span the text and the character formatting
// in force (font, size, bold, italic, underline, strikethrough, sub/superscript, colour). It
// reads those words back, whoever wrote them, and skips what it does not know.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Media;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Model.Styles;
using Telerik.Windows.Documents.UI.TextDecorations.DecorationProviders;
using BaselineAlignment = Telerik.Windows.Documents.Model.BaselineAlignment;

namespace Telerik.Windows.Documents.FormatProviders.Rtf
{
	/// <summary>
	/// Turns a RadDocument into an RTF string and reads RTF back into a new document with one
	/// section. Export writes the paragraph and character formatting of each paragraph and span
	/// into a body first, building the font and colour tables as it goes, and only then puts the
	/// two tables in front of that body. Import hands the string to a Reader, which keeps a stack
	/// of formatting states, one for each open brace, and builds spans and paragraphs as text and
	/// control words arrive. Telerik's own provider also works on streams and keeps more of the
	/// document than this stub does.
	/// </summary>
	public class RtfFormatProvider
	{
		private static readonly Dictionary<RadTextAlignment, string> s_Alignments = new Dictionary<RadTextAlignment, string>
		{
			{ RadTextAlignment.Left, "ql" }, { RadTextAlignment.Right, "qr" }, { RadTextAlignment.Center, "qc" }, { RadTextAlignment.Justify, "qj" },
		};

		/// <summary>
		/// Groups that start with one of these words are read past and add nothing to the document,
		/// so pictures, headers, footers, styles and lists in the RTF are lost on import, unlike
		/// Telerik's provider, which brings in at least the pictures, headers and footers.
		/// </summary>
		private static readonly HashSet<string> s_SkippedGroups = new HashSet<string>
		{
			"stylesheet", "info", "pict", "header", "footer", "listtable", "listoverridetable",
		};

		public string Export(RadDocument document)
		{
			var fonts = new List<string>();
			var colors = new List<Color>();
			var body = new StringBuilder();

			// Only paragraphs are written, and within them only spans and breaks, so images and
			// any other blocks or inlines are left out of the RTF, whereas Telerik's provider also
			// writes images and tables.
			foreach (var paragraph in document.Sections.SelectMany(s => s.Blocks).OfType<Paragraph>())
			{
				var p = paragraph.Properties;
				body.Append(@"\pard\").Append(s_Alignments[p.TextAlignment]);
				body.Append(@"\sb").Append(Twips(p.SpacingBefore)).Append(@"\sa").Append(Twips(p.SpacingAfter));
				if (p.LineSpacingType == LineSpacingType.Auto)
					body.Append(@"\sl").Append((int) Math.Round(p.LineSpacing * 240)).Append(@"\slmult1");
				else
					body.Append(@"\sl").Append(-Twips(p.LineSpacing)).Append(@"\slmult0");

				// The paragraph's own character formatting stays with its mark, so that an empty
				// paragraph keeps its size.
				AppendCharacterFormat(body, new SpanProperties(paragraph.Values), fonts, colors);
				foreach (var inline in paragraph.Inlines)
				{
					if (inline is Span span)
					{
						body.Append('{');
						AppendCharacterFormat(body, span.Properties, fonts, colors);
						AppendText(body, span.Text);
						body.Append('}');
					}
					else if (inline is Break)
					{
						body.Append(@"\line ");
					}
				}

				body.Append(@"\par").AppendLine();
			}

			var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl");
			for (var i = 0; i < fonts.Count; i++)
				rtf.Append(@"{\f").Append(i).Append(' ').Append(fonts[i]).Append(";}");

			rtf.Append(@"}{\colortbl;");
			foreach (var color in colors)
				rtf.Append(@"\red").Append(color.R).Append(@"\green").Append(color.G).Append(@"\blue").Append(color.B).Append(';');

			return rtf.Append('}').AppendLine().Append(body).Append('}').ToString();
		}

		public RadDocument Import(string rtf)
		{
			return new Reader(rtf).Read();
		}

		private static int Twips(double dips)
		{
			return (int) Math.Round(dips * 15);
		}

		private static void AppendCharacterFormat(StringBuilder rtf, SpanProperties span, List<string> fonts, List<Color> colors)
		{
			rtf.Append(@"\f").Append(IndexOf(fonts, span.FontFamily.Source));
			rtf.Append(@"\fs").Append((int) Math.Round(Unit.DipToPoint(span.FontSize) * 2));
			rtf.Append(span.FontWeight == FontWeights.Bold ? @"\b" : @"\b0");
			rtf.Append(span.FontStyle == FontStyles.Italic ? @"\i" : @"\i0");
			rtf.Append(span.UnderlineDecoration != UnderlineTypes.None ? @"\ul" : @"\ulnone");
			rtf.Append(span.Strikethrough ? @"\strike" : @"\strike0");
			rtf.Append(span.BaselineAlignment == BaselineAlignment.Superscript ? @"\super" : span.BaselineAlignment == BaselineAlignment.Subscript ? @"\sub" : @"\nosupersub");
			rtf.Append(@"\cf").Append(IndexOf(colors, span.ForeColor) + 1).Append(' ');
		}

		private static int IndexOf<T>(List<T> list, T value)
		{
			if (!list.Contains(value))
				list.Add(value);

			return list.IndexOf(value);
		}

		private static void AppendText(StringBuilder rtf, string text)
		{
			foreach (var c in text)
			{
				if (c == '\\' || c == '{' || c == '}')
					rtf.Append('\\').Append(c);
				else if (c == '\t')
					rtf.Append(@"\tab ");
				else if (c == '\n')
					rtf.Append(@"\line ");
				else if (c == '\r')
					continue;
				else if (c > 127)
					rtf.Append(@"\u").Append((short) c).Append('?');
				else
					rtf.Append(c);
			}
		}

		/// <summary>
		/// The formatting in force at one place of the RTF. Null means not set there.
		/// </summary>
		private class State
		{
			public string Destination;
			public int? Font, HalfPoints, Color, SpaceBefore, SpaceAfter, LineSpacing, LineSpacingMultiple;
			public bool? Bold, Italic, Underline, Strike;
			public BaselineAlignment? Baseline;
			public RadTextAlignment? Alignment;

			public State Clone()
			{
				return (State) MemberwiseClone();
			}

			public void ResetCharacter()
			{
				Font = HalfPoints = Color = null;
				Bold = Italic = Underline = Strike = null;
				Baseline = null;
			}

			public void ResetParagraph()
			{
				Alignment = null;
				SpaceBefore = SpaceAfter = LineSpacing = LineSpacingMultiple = null;
			}
		}

		private class Reader
		{
			private readonly string _rtf;
			private readonly RadDocument _document = new RadDocument();
			private readonly Section _section = new Section();
			private readonly Stack<State> _states = new Stack<State>();
			private readonly Dictionary<int, string> _fonts = new Dictionary<int, string>();
			private readonly List<Color?> _colors = new List<Color?>();
			private readonly StringBuilder _text = new StringBuilder();
			private State _state = new State();
			private Paragraph _paragraph = new Paragraph();
			private int _red, _green, _blue, _position;

			public Reader(string rtf)
			{
				_rtf = rtf;
			}

			public RadDocument Read()
			{
				_document.Sections.Add(_section);
				var groupStart = false;
				while (_position < _rtf.Length)
				{
					var c = _rtf[_position++];
					if (c == '{')
					{
						Flush();
						_states.Push(_state);
						_state = _state.Clone();
						groupStart = true;
						continue;
					}

					if (c == '}')
					{
						Flush();
						if (_state.Destination == "fonttbl")
							EndTableEntry();
						if (_states.Count > 0)
							_state = _states.Pop();
					}
					else if (c == '\\')
					{
						ReadControl(groupStart);
					}
					else if (c != '\r' && c != '\n')
					{
						AddText(c.ToString());
					}

					groupStart = false;
				}

				Flush();
				if (_paragraph.Inlines.Count > 0 || _section.Blocks.Count == 0)
					EndParagraph();

				return _document;
			}

			private void ReadControl(bool groupStart)
			{
				var c = _position < _rtf.Length ? _rtf[_position] : ' ';
				if (!char.IsLetter(c))
				{
					_position++;
					if (c == '\'' && _position + 2 <= _rtf.Length)
					{
						var code = byte.Parse(_rtf.Substring(_position, 2), NumberStyles.HexNumber);
						_position += 2;
						AddText(Encoding.GetEncoding(1252).GetString(new[] { code }));
					}
					else if (c == '*' && groupStart)
						_state.Destination = "*";
					else if (c == '~')
						AddText("\u00A0");
					else if (c == '\\' || c == '{' || c == '}')
						AddText(c.ToString());
					return;
				}

				var start = _position;
				while (_position < _rtf.Length && char.IsLetter(_rtf[_position]))
					_position++;
				var word = _rtf.Substring(start, _position - start);

				start = _position;
				if (_position < _rtf.Length && _rtf[_position] == '-')
					_position++;
				while (_position < _rtf.Length && char.IsDigit(_rtf[_position]))
					_position++;
				int? number = _position > start ? int.Parse(_rtf.Substring(start, _position - start), CultureInfo.InvariantCulture) : (int?) null;
				if (_position < _rtf.Length && _rtf[_position] == ' ')
					_position++;

				if (groupStart && (s_SkippedGroups.Contains(word) || word == "fonttbl" || word == "colortbl"))
				{
					_state.Destination = word;
					return;
				}

				if (_state.Destination == "fonttbl")
				{
					if (word == "f" && number.HasValue)
						_state.Font = number;
					return;
				}

				if (_state.Destination == "colortbl")
				{
					if (word == "red") _red = number ?? 0;
					else if (word == "green") _green = number ?? 0;
					else if (word == "blue") _blue = number ?? 0;
					return;
				}

				if (_state.Destination != null)
					return;

				Flush();
				var on = number != 0;
				switch (word)
				{
					case "par": EndParagraph(); break;
					case "line": _paragraph.Inlines.Add(new Break(BreakType.LineBreak)); break;
					case "tab": AddText("\t"); break;
					case "u":
						AddText(((char) (short) (number ?? 0)).ToString());
						if (_position < _rtf.Length && _rtf[_position] != '\\' && _rtf[_position] != '{' && _rtf[_position] != '}')
							_position++;
						break;
					case "pard": _state.ResetParagraph(); break;
					case "plain": _state.ResetCharacter(); break;
					case "b": _state.Bold = on; break;
					case "i": _state.Italic = on; break;
					case "ul": _state.Underline = on; break;
					case "ulnone": _state.Underline = false; break;
					case "strike": _state.Strike = on; break;
					case "super": _state.Baseline = BaselineAlignment.Superscript; break;
					case "sub": _state.Baseline = BaselineAlignment.Subscript; break;
					case "nosupersub": _state.Baseline = BaselineAlignment.Baseline; break;
					case "f": _state.Font = number; break;
					case "fs": _state.HalfPoints = number; break;
					case "cf": _state.Color = number; break;
					case "ql": _state.Alignment = RadTextAlignment.Left; break;
					case "qr": _state.Alignment = RadTextAlignment.Right; break;
					case "qc": _state.Alignment = RadTextAlignment.Center; break;
					case "qj": _state.Alignment = RadTextAlignment.Justify; break;
					case "sb": _state.SpaceBefore = number; break;
					case "sa": _state.SpaceAfter = number; break;
					case "sl": _state.LineSpacing = number; break;
					case "slmult": _state.LineSpacingMultiple = number; break;
				}
			}

			private void AddText(string text)
			{
				if (_state.Destination == "fonttbl")
				{
					foreach (var c in text)
					{
						if (c == ';')
							EndTableEntry();
						else
							_text.Append(c);
					}
				}
				else if (_state.Destination == "colortbl")
				{
					if (text == ";")
						EndTableEntry();
				}
				else if (_state.Destination == null)
				{
					_text.Append(text);
				}
			}

			private void EndTableEntry()
			{
				if (_state.Destination == "fonttbl")
				{
					if (_state.Font.HasValue && _text.Length > 0)
						_fonts[_state.Font.Value] = _text.ToString().Trim();
					_text.Clear();
				}
				else if (_text.Length == 0)
				{
					// Each ';' closes one colour; the first one (before any red/green/blue) is "auto".
					_colors.Add(_colors.Count == 0 && _red + _green + _blue == 0 ? (Color?) null : Color.FromRgb((byte) _red, (byte) _green, (byte) _blue));
					_red = _green = _blue = 0;
				}
			}

			private void Flush()
			{
				if (_state.Destination != null || _text.Length == 0)
					return;

				var span = new Span(_text.ToString());
				ApplyCharacterFormat(span.Properties);
				_paragraph.Inlines.Add(span);
				_text.Clear();
			}

			private void ApplyCharacterFormat(SpanProperties span)
			{
				if (_state.Font.HasValue && _fonts.TryGetValue(_state.Font.Value, out var font))
					span.FontFamily = new FontFamily(font);
				if (_state.HalfPoints.HasValue)
					span.FontSize = Unit.PointToDip(_state.HalfPoints.Value / 2.0);
				if (_state.Bold.HasValue)
					span.FontWeight = _state.Bold.Value ? FontWeights.Bold : FontWeights.Normal;
				if (_state.Italic.HasValue)
					span.FontStyle = _state.Italic.Value ? FontStyles.Italic : FontStyles.Normal;
				if (_state.Underline.HasValue)
					span.UnderlineDecoration = _state.Underline.Value ? UnderlineTypes.Line : UnderlineTypes.None;
				if (_state.Strike.HasValue)
					span.Strikethrough = _state.Strike.Value;
				if (_state.Baseline.HasValue)
					span.BaselineAlignment = _state.Baseline.Value;
				if (_state.Color > 0 && _state.Color < _colors.Count && _colors[_state.Color.Value].HasValue)
					span.ForeColor = _colors[_state.Color.Value].Value;
			}

			private void EndParagraph()
			{
				var p = _paragraph.Properties;
				ApplyCharacterFormat(new SpanProperties(_paragraph.Values));
				if (_state.Alignment.HasValue)
					p.TextAlignment = _state.Alignment.Value;
				if (_state.SpaceBefore.HasValue)
					p.SpacingBefore = _state.SpaceBefore.Value / 15.0;
				if (_state.SpaceAfter.HasValue)
					p.SpacingAfter = _state.SpaceAfter.Value / 15.0;
				if (_state.LineSpacing.HasValue && _state.LineSpacing != 0)
				{
					var multiple = _state.LineSpacingMultiple == 1;
					p.LineSpacing = multiple ? _state.LineSpacing.Value / 240.0 : Math.Abs(_state.LineSpacing.Value) / 15.0;
					p.LineSpacingType = multiple ? LineSpacingType.Auto : LineSpacingType.Exact;
				}

				_section.Blocks.Add(_paragraph);
				_paragraph = new Paragraph();
			}
		}
	}
}
