/*
 * Serializable exception type that offers the usual constructors: no arguments, a message, and a
 * message with an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace SignsOfLife.Exceptions
{
    [Serializable]
    public class YouWantedThisException : Exception
    {
        public YouWantedThisException()
        {
        }

        public YouWantedThisException(string message) : base(message)
        {
        }

        public YouWantedThisException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Runtime deserialization calls this constructor to rebuild the exception from its stored
        /// data.
        /// </summary>
        protected YouWantedThisException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
