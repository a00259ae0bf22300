/*
 * An exception for an error reported by the device, built from an ErrorCommandData. It takes its
 * message from the data and copies the code and title into properties. Both values are written to
 * and restored from serialization info under fixed keys, so they survive serialization with the
 * message.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using AN.Drivers.Variable.Commands.CommandData;
using AN.Drivers.Variable.Enums;

namespace AN.Drivers.Variable.Exceptions.DeviceErrors
{
    class DeviceErrorException : VariableException
    {
        public AMXErrorCodes Code { get; set; }
        public string Title { get; set; }

        internal DeviceErrorException(ErrorCommandData errorData) : base(errorData.Message)
        {
            FillWithErrorData(errorData);
        }

        internal DeviceErrorException(ErrorCommandData errorData, Exception inner) : base(errorData.Message, inner)
        {
            FillWithErrorData(errorData);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected DeviceErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // These keys must match the ones written in GetObjectData, or deserialization cannot
            // find the values.
            this.Code = (AMXErrorCodes)info.GetValue("DeviceErrorException.Code", typeof(AMXErrorCodes));
            this.Title = info.GetString("DeviceErrorException.Title");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            info.AddValue("DeviceErrorException.Code", Code);
            info.AddValue("DeviceErrorException.Title", Title);

            // Called after adding the two values so the base class stores its own data in the same
            // info.
            base.GetObjectData(info, context);
        }

        protected void FillWithErrorData(ErrorCommandData errorData)
        {
            this.Code = errorData.Code;
            this.Title = errorData.Title;
        }
    }
}
