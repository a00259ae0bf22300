/*
 * Serves as a mutable, generic key/value holder and the base class for the keyed info entries. The
 * parameterless constructor allows serializers to create it.
 */
using System.Diagnostics;

namespace AN.Serialization.Instruments
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class InstrumentKeyValuePair<K, V>
    {
        // required by Serialization
        public InstrumentKeyValuePair()
        {

        }

        // only for internal use
        public InstrumentKeyValuePair(K k, V v)
        {
            Key = k;
            Value = v;
        }

        public K Key { get; set; }

        public V Value { get; set; }

        /// <summary>
        /// Renders, for example, {[Aperture, 6]} in the debugger.
        /// </summary>
        private string DebuggerDisplay { get { return $"{{[{Key}, {Value}]}}"; } }
    }
}
