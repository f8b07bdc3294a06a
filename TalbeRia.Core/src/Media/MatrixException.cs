/*
 * Exception carrying only a message, which it passes to the base Exception.
 */
using System;

namespace TalbeRia.Core.Media
{
    public class MatrixException : Exception
    {
        public MatrixException(String message) : base(message) { }
    }
}
