using System.ComponentModel.DataAnnotations;

namespace AN.Serialization.Instruments.Selvera
{
    /// <summary>
    /// Selvera UV filter positions; the HunterLab enum of the same name is separate.
    /// </summary>
    public enum UVFilterSetting
    {
        NoFiltering, // No filter
        Cutoff400nm, // 400nm series; calibration by calibrator ceramic plate
        Cutoff420nm, // 420nm series; calibration by calibrator ceramic plate
        Cutoff460nm, // 460nm series; calibration by calibrator ceramic plate
        /// <summary>
        /// Has no filter cutoff, unlike the three series above.
        /// </summary>
        CalibratorPosition,
        Unknown
    }
}
