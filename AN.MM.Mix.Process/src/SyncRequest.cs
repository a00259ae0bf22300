/*
 * Base request type that carries only a serial number; DeleteMixRequest extends it.
 */
namespace AN.MM.Mix.Process
{
    public class SyncRequest
	{
		public string SerialNumber { get; set; }
	}
}
