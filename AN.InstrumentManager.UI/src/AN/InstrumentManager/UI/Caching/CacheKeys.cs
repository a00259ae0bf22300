/*
 * Provider names; IMCache uses them as cache key suffixes.
 */
namespace AN.InstrumentManager.UI.Caching
{
    public enum CacheKeys
    {
        WorklistInstrument = 0x00, // 0
        WorklistClientApp = 0x01  // 1        
    }
}
