using System.ComponentModel.DataAnnotations;

namespace AN.Serialization.Instruments.HunterLab
{
    public enum UVFilterSetting
    {
        /// <summary>
        /// HunterLab UV states, describing both the cutoff hardware and the calibration.
        /// </summary>
        Nominal, // Nominal means the unit has a UV cutoff in the device but no special calibration is present
        Excluded, // Excluded means no cutoff filter exists and no special calibration is present
        Calibrated, // Calibrated means a special calibration was performed using a calibration standard and a crossover value is selected
        Custom, // Custom means a special calibration was performed and custom weighting values were used.
        /// <summary>
        /// For records whose UV state is not recorded.
        /// </summary>
        Unknown
    }
}
