/*
 * Names the appearance values a Spectro2 profiler measurement can hold. Keys are stored by member
 * name through AppearanceInfo and AddAppearanceValue, and TryConvertStringToAppearanceKey maps
 * every name back, so renaming a member changes stored keys.
 */
using System;

namespace AN.Serialization.Instruments.Enums
{
    /// <summary>
    /// Enum representing appearance values for Spectro2Profiler measurements.
    /// </summary>
    public enum AppearanceKey
    {
        /// <summary>
        /// As the first member, with value 0, this is the default and the out value left by a
        /// failed conversion.
        /// </summary>
        CellSizeMaximum,
        CellSizeMinimum,
        CellSizeDeviation,
        FillFactor,
        IndicatrixChartSize,
        MeanCellSize,
        MeanCellAmplitude,
        MeanPeakDistance,
        MeanHillSize,
        MeanLocalAmplitude,
        MeanReflectivity,
        NumberOfCells,
        ReflectivityContrastIndicatrix,
        ReflectivityContrastFine,
        ReflectivityContrastLeather,
        ReflectivityHills,
        ReflectivityValleys,
        Zheight,
        PeaknessZ,
        NumberOfCellsInverted,
        MeanCellSizeInverted,
        MeanCellAmplitudeInverted,
        MeanReflectivityInverted,
        ReflectivityContrastLeatherInverted,
        ReflectivityHillsInverted,
        ReflectivityValleysInverted,
        MeanHillSizeInverted,
        FillFactorInverted,
        CellSizeMaximumInverted,
        CellSizeMinimumInverted,
        CellSizeDeviationInverted,
        ReflectivityRms
    }
}
