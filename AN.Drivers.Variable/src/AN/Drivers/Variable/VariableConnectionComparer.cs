/*
 * Equality compares model, manufacturer and serial number with ordinal string equality. The hash
 * joins the same three values, so connections that are equal always hash alike.
 */
using System;
using System.Collections.Generic;

namespace AN.Drivers.Variable
{
    /// <summary>
    /// Two connections are the same instrument when model, manufacturer and serial number agree,
    /// as Connect and Disconnect compare them.
    /// </summary>
    public class VariableConnectionComparer : IEqualityComparer<IVariableConnection>
    {
        public bool Equals(IVariableConnection x, IVariableConnection y)
        {
            if (ReferenceEquals(x, y))
                return true;
            // Past the reference check, a null connection, or one without setup information,
            // equals only itself.
            if (x?.InstrumentSetupInformation == null || y?.InstrumentSetupInformation == null)
                return false;
            return x.InstrumentSetupInformation.DeviceModel == y.InstrumentSetupInformation.DeviceModel
                && x.InstrumentSetupInformation.Manufacturer == y.InstrumentSetupInformation.Manufacturer
                && x.InstrumentSetupInformation.SerialNumber == y.InstrumentSetupInformation.SerialNumber;
        }

        public int GetHashCode(IVariableConnection obj)
        {
            var info = obj?.InstrumentSetupInformation;
            // The '|' separator keeps the field boundaries apart, so "AB"+"C" and "A"+"BC" join to
            // different strings. Null setup information hashes to 0.
            return info == null ? 0 : StringComparer.Ordinal.GetHashCode($"{info.DeviceModel}|{info.Manufacturer}|{info.SerialNumber}");
        }
    }
}
