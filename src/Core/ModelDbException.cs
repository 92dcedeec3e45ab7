/*
 * Exception type for model database errors with the usual three constructors; the parameterless
 * one uses a fixed placeholder message.
 */
using System;


namespace GarriFen.Core
{
    public class ModelDbException : Exception
    {
        public ModelDbException()
            : base("exception message")
        { }

        public ModelDbException(string message)
            : base(message)
        { }
        public ModelDbException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
