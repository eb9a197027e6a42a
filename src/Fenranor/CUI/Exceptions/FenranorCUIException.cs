/*
 * Exception type the CUI code throws for its own setup errors, such as a missing Canvas.
 */
using System;

namespace Fenranor.CUI.Exceptions
{
    public class FenranorCUIException : Exception
    {
        public FenranorCUIException(string message) : base(message)
        {
        }
    }
}
