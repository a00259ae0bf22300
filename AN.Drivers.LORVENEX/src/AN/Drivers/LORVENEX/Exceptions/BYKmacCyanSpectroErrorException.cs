/*
 * Concrete BYKException subtype that adds nothing to the base; the message and any inner exception
 * go straight through to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace AN.Drivers.LORVENEX.Exceptions
{
    [Serializable]
    public class BYKmacCyanSpectroErrorException : BYKException
    {
        public BYKmacCyanSpectroErrorException(string message) : base(message)
        {
            
        }

        public BYKmacCyanSpectroErrorException(string message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// Runtime serialization uses this constructor to rebuild the exception from stored data;
        /// it reads nothing beyond what Exception stores.
        /// </summary>
        protected BYKmacCyanSpectroErrorException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }
    }
}
