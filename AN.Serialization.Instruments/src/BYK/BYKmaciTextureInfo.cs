namespace AN.Serialization.Instruments.BYK
{
    /// <summary>
    ///     The BYKmaciTextureInfo class contains the specific type properties for the 
    ///     appearance characteristics of a panel.
    /// </summary>
    public class BYKmaciTextureInfo
    {
        /// <summary>
        ///     Gets or set the graininess value.<br />
        ///     It describes the graininess and intensity of the scintilation fraction (flops),
        ///     as observed under diffuse illumination
        /// </summary>
        public double? Graininess { get; set; }

        /// <summary>
        ///     Gets or sets the intEmission.<br />
        ///     It describes the intensity of emission for a light penetrating a particle layer
        ///     under 25° and under 75° (if the intensity of emission is low, then coarsness may be
        ///     not done well enough)
        /// </summary>
        public double? IntEmission { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingArea 15.<br />
        ///     It describes the relative area occupied by small,
        ///     intense fractions (‘sparkles’) in the presence of directional illumination at
        ///     15° from specular
        /// </summary>
        public double? SparklingArea15 { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingArea 45.<br />
        ///     It describes the relative area occupied by small,
        ///     intense fractions (‘sparkles’) in the presence of directional illumination at
        ///     45° from specular
        /// </summary>
        public double? SparklingArea45 { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingArea 75.<br />
        ///     It describes the relative area occupied by small,
        ///     intense fractions (‘sparkles’) in the presence of directional illumination at
        ///     75° from specular
        /// </summary>
        public double? SparklingArea75 { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingGrade 15.<br />
        ///     It describes the apparent intensity of small, intense
        ///     fractions (‘sparkles’) in the presence of directional illumination for light seen
        ///     reflected at 15° from the perpendicular to the panel
        /// </summary>
        public double? SparklingGrade15 { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingGrade 45.<br />
        ///     It describes the apparent intensity of small, intense
        ///     fractions (‘sparkles’) in the presence of directional illumination for light seen
        ///     reflected at 45° from the perpendicular to the panel
        /// </summary>
        public double? SparklingGrade45 { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingGrade 75.<br />
        ///     It describes the apparent intensity of small, intense
        ///     fractions (‘sparkles’) in the presence of directional illumination for light seen
        ///     reflected at 75° from the perpendicular to the panel
        /// </summary>
        public double? SparklingGrade75 { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingIntensity 15.
        /// </summary>
        public double? SparklingIntensity15 { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingIntensity 45.
        /// </summary>
        public double? SparklingIntensity45 { get; set; }

        /// <summary>
        ///     Gets or sets the sparklingIntensity 75.
        /// </summary>
        public double? SparklingIntensity75 { get; set; }
    }
}
