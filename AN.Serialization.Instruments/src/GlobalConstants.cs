/*
 * Holds fixed string keys shared as lookup names for measurement and instrument data.
 */
namespace AN.Serialization.Instruments
{
    public static class GlobalConstants
    {
        /// <summary>
        /// These are static readonly fields rather than const. Callers therefore read the value at
        /// run time, and a change here takes effect without recompiling them. The text after each
        /// Tag-suffixed name omits the suffix; VisualCoarsenessTag is "VisualCoarseness".
        /// </summary>
        public static readonly string VisualCoarsenessTag = "VisualCoarseness";

        public static readonly string SpecularComponent = "SpecularComponent";

        public static readonly string Aperture = "Aperture";

        public static readonly string UVFilter = "UVFilter";

        public static readonly string MeasureMethod = "MeasureMethod";

        public static readonly string SurfaceTexture = "SurfaceTexture";

        public static readonly string Appearances = "Appearances";

        /// <summary>
        /// Unlike the other values, this one ends in a period.
        /// </summary>
        public static readonly string AppearanceKeyTemplate = "Appearance.";

        public static readonly string AppearanceInfo = "AppearanceInfo";

        public static readonly string CameraFactor = "CameraFactor";

        public static readonly string IsFluorescent = "IsFluorescent";

        /// <summary>
        /// Both link keys are plain strings here; nothing in these constants resolves them.
        /// </summary>
        public static readonly string ReflectivityDataLink = "ReflectivityDataLink";

        public static readonly string TopographyDataLink = "TopographyDataLink";

        public static readonly string DeltaFlTag = "DeltaFl";

        public static readonly string LayerThickness = "LayerThickness";

        public static readonly string CatalogNumber = "CatalogNumber";

        public static readonly string PanelType = "PanelType";

        public static readonly string Fluorescence = "Fluorescence";

        public static readonly string MotionFault = "MotionFault";

        public static readonly string Model = "Model";

        /// <summary>
        /// Each key's text equals its field name, except for the Tag-suffixed fields and
        /// AppearanceKeyTemplate.
        /// </summary>
        public static readonly string LibraryVersion = "LibraryVersion";

        public static readonly string CalibrationDueIn = "CalibrationDueIn";

        public static readonly string GreenCheckDueIn = "GreenCheckDueIn";

        public static readonly string LastGreenCheck = "LastGreenCheck";

        public static readonly string IsSolid = "IsSolid";
    }
}
