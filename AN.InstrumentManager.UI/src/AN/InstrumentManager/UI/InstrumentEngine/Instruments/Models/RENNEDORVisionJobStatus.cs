/*
 * Mix job outcomes, each carrying an EnumMember value that is a digit string matching its
 * declaration order, from "0" for MixSuccess to "5" for MixAbortedErased.
 */
using System.Runtime.Serialization;

namespace AN.InstrumentManager.UI.InstrumentEngine.Instruments.Models
{
    public enum RENNEDORVisionJobStatus
    {
        [EnumMember(Value = "0")]
        MixSuccess,
        [EnumMember(Value = "1")]
        MixAborted,
        [EnumMember(Value = "2")]
        MixInterruptedByUser,
        [EnumMember(Value = "3")]
        MixInterruptedAutoOverload,
        [EnumMember(Value = "4")]
        MixInterruptedAutoError,
        [EnumMember(Value = "5")]
        MixAbortedErased
    }
}
