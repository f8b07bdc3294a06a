/*
 * Splits a string on a delimiter of any length into a lazy sequence that keeps the delimiters.
 * Each delimiter occurrence becomes its own token, flagged as a delimiter. Tokens are produced
 * only while the caller enumerates, from the text and delimiter fixed at construction.
 */
using System.Collections;
using System.Collections.Generic;

namespace TalbeRia.GHSWizard
{
    public class StringTokenizer
    {
        string sourceText;
        string delimiter;

        public StringTokenizer(string text, string delimiter)
        {
            this.sourceText = text;
            this.delimiter = delimiter;
        }

        public IEnumerable<Token> GetTokens()
        {
            // Each pass searches from indexStart for the next delimiter and then jumps past it.
            // Example: "a,,b" with "," gives a, delimiter, delimiter, b. Empty text yields
            // nothing.
            for (int indexStart = 0, indexDelimiter; indexStart < sourceText.Length; indexStart = indexDelimiter + delimiter.Length)
            {
                indexDelimiter = sourceText.IndexOf(delimiter, indexStart);
                // With no delimiter left, the rest of the text becomes the final token and
                // enumeration ends.
                if (indexDelimiter == -1 && indexStart < sourceText.Length)
                {
                    yield return new Token(sourceText.Substring(indexStart, sourceText.Length - indexStart), false);
                    yield break;
                }
                // No empty text token is produced when a delimiter sits at the very start or right
                // after the previous one.
                if (indexDelimiter != indexStart)
                {
                    yield return new Token(sourceText.Substring(indexStart, indexDelimiter - indexStart), false);
                }
                // Text ending in the delimiter ends with a delimiter token, because indexStart
                // then equals the length and the loop stops.
                yield return new Token(delimiter, true);
            }
            yield break;
        }

        /// <summary>
        /// Immutable pair holding a token's text and whether it is a delimiter occurrence.
        /// </summary>
        public class Token
        {
            string text;
            bool isDelimiter;

            public Token(string text, bool isDelimiter)
            {
                this.text = text;
                this.isDelimiter = isDelimiter;
            }

            public string Text
            {
                get
                {
                    return text;
                }
            }
            public bool IsDelimiter
            {
                get
                {
                    return isDelimiter;
                }
            }
        }
    }
}
