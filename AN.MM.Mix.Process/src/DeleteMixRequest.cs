/*
 * Request naming a mix to delete, plus the serial number it inherits.
 */
namespace AN.MM.Mix.Process
{
    public class DeleteMixRequest : SyncRequest
    {
        public string MixId { get; set; }
    }
}
