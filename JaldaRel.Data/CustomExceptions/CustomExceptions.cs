/*
 * Exceptions for a split that cannot go on: too little space, or a destination or source PST that
 * cannot be used.
 */
using System;

namespace JaldaRel.Data.CustomExceptions
{
    public class NotEnoughSpaceException : Exception
    {
        public NotEnoughSpaceException(string message) : base(message)
        {
        }
    }

    public class DestinationPstNotAvailableException : Exception
    {
        /// <summary>
        /// The path is kept beside the message and is read-only after construction, so a handler
        /// can show the file without parsing the text.
        /// </summary>
        public DestinationPstNotAvailableException(string message, string fullDestinationPath) : base(message)
        {
            FullDestinationPath = fullDestinationPath;
        }

        public string FullDestinationPath { get; private set; }
    }

    public class SourcePstNotAvailableException : Exception
    {
        public SourcePstNotAvailableException(string message, string fullSourcePath) : base(message)
        {
            FullSourcePath = fullSourcePath;
        }

        public string FullSourcePath { get; private set; }
    }
}
