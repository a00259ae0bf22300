/*
 * Concrete BYKException subtype that keeps no data beyond the base message and inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class BykInvalidResponseFormatException : BYKException
    {
        public BykInvalidResponseFormatException(string message) : base(message)
        {
            
        }

        public BykInvalidResponseFormatException(string message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// Restores an instance during runtime serialization; subclasses must chain to this
        /// constructor for their own serialized form to load.
        /// </summary>
        protected BykInvalidResponseFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            
        }
    }
}
