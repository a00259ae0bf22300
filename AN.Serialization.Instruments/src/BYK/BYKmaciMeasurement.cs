/*
 * Represents a measurement from the BykMacI instrument type, with two texture views over values
 * kept by the base measurement. Texture gathers eleven named values through GetTextureValue into a
 * cached BYKmaciTextureInfo. Its setter writes them back with AddTextureValue or removes them with
 * DeleteTextureValue. FenbelixTexture does the same through its own get and set helpers. When
 * measurement data is loaded, SetMeasurementData lets the base class run first and then maps the
 * instrument's short texture codes onto the Texture setter, so imported values end up in the same
 * store the getter reads.
 */
using System.Dynamic;
using AN.Serialization.Measurement;
using AN.Serialization.Measurement.Extensions;
using Newtonsoft.Json;


namespace AN.Serialization.Instruments.BYK
{
    public class BYKmaciMeasurement : BykMeasurementBase
    {
        /// <summary>
        /// Cache for FenbelixTexture; null means either not yet loaded or nothing was found.
        /// </summary>
        private AM6iTextureInfo _fenbelixTexture;

        // ReSharper disable once SuggestBaseTypeForParameter
        private BYKmaciTextureInfo _texture;

        /// <summary>
        /// Passes a fixed "1.0" and InstrumentType.BykMacI to the base, so every instance is tagged
        /// with this instrument type.
        /// </summary>
        public BYKmaciMeasurement() : base("1.0", InstrumentType.BykMacI)
        {
        }

        public AM6iTextureInfo FenbelixTexture
        {
            // Loaded lazily on first access and cached; a null result is not cached, so
            // GetFenbelixTexture runs again on each read until it returns a value.
            get { return _fenbelixTexture ?? (_fenbelixTexture = GetFenbelixTexture()); }
            set
            {
                // The cache is updated before the stored values are written, so a read during
                // SetFenbelixTexture already sees the new object.
                _fenbelixTexture = value;
                SetFenbelixTexture(_fenbelixTexture);
            }
        }

        public BYKmaciTextureInfo Texture
        {
            get
            {
                // Once built or assigned, the cached object is returned without re-reading the
                // stored values, so values changed through the base afterwards are not reflected
                // here.
                if (_texture != null) return _texture;

                // Values are held as dynamic, so their assignment to the info's properties is
                // bound at run time; a stored value of an unsuitable type would throw there rather
                // than fail at compile time.
                dynamic graininess = GetTextureValue("Graininess");
                dynamic sparklingArea15 = GetTextureValue("SparklingArea15");
                dynamic sparklingArea45 = GetTextureValue("SparklingArea45");
                dynamic sparklingArea75 = GetTextureValue("SparklingArea75");

                dynamic sparklingGrade15 = GetTextureValue("SparklingGrade15");
                dynamic sparklingGrade45 = GetTextureValue("SparklingGrade45");
                dynamic sparklingGrade75 = GetTextureValue("SparklingGrade75");

                dynamic sparklingIntensity15 = GetTextureValue("SparklingIntensity15");
                dynamic sparklingIntensity45 = GetTextureValue("SparklingIntensity45");
                dynamic sparklingIntensity75 = GetTextureValue("SparklingIntensity75");

                dynamic intEmission = GetTextureValue("IntEmission");

                // When none of the eleven values is stored, _texture is still null here, so null
                // is returned and nothing is cached; the next read queries all eleven again. If
                // only Graininess is stored, an object is built with that one value and the other
                // ten null.
                if (graininess == null && sparklingArea15 == null &&
                    sparklingArea45 == null && sparklingArea75 == null &&
                    sparklingGrade15 == null && sparklingGrade45 == null &&
                    sparklingGrade75 == null && sparklingIntensity15 == null &&
                    sparklingIntensity45 == null && sparklingIntensity75 == null &&
                    intEmission == null)
                    return _texture;

                _texture = new BYKmaciTextureInfo
                {
                    Graininess = graininess,
                    SparklingArea15 = sparklingArea15,
                    SparklingArea45 = sparklingArea45,
                    SparklingArea75 = sparklingArea75,

                    SparklingGrade15 = sparklingGrade15,
                    SparklingGrade45 = sparklingGrade45,
                    SparklingGrade75 = sparklingGrade75,

                    SparklingIntensity15 = sparklingIntensity15,
                    SparklingIntensity45 = sparklingIntensity45,
                    SparklingIntensity75 = sparklingIntensity75,

                    IntEmission = intEmission
                };

                return _texture;
            }
            set
            {
                // The field is set before the store is touched, so the getter returns this object
                // from now on without reading the store back.
                _texture = value;

                // Assigning null removes all eleven stored keys instead of writing null values
                // under them.
                if (_texture == null)
                {
                    DeleteTextureValue("Graininess");
                    DeleteTextureValue("SparklingArea15");
                    DeleteTextureValue("SparklingArea45");
                    DeleteTextureValue("SparklingArea75");
                    DeleteTextureValue("SparklingGrade15");
                    DeleteTextureValue("SparklingGrade45");
                    DeleteTextureValue("SparklingGrade75");
                    DeleteTextureValue("SparklingIntensity15");
                    DeleteTextureValue("SparklingIntensity45");
                    DeleteTextureValue("SparklingIntensity75");
                    DeleteTextureValue("IntEmission");

                    return;
                }

                // Each property is written under the same key the getter reads, including
                // properties left null on the object.
                AddTextureValue("Graininess", _texture.Graininess);
                AddTextureValue("SparklingArea15", _texture.SparklingArea15);
                AddTextureValue("SparklingArea45", _texture.SparklingArea45);
                AddTextureValue("SparklingArea75", _texture.SparklingArea75);

                AddTextureValue("SparklingGrade15", _texture.SparklingGrade15);
                AddTextureValue("SparklingGrade45", _texture.SparklingGrade45);
                AddTextureValue("SparklingGrade75", _texture.SparklingGrade75);

                AddTextureValue("SparklingIntensity15", _texture.SparklingIntensity15);
                AddTextureValue("SparklingIntensity45", _texture.SparklingIntensity45);
                AddTextureValue("SparklingIntensity75", _texture.SparklingIntensity75);

                AddTextureValue("IntEmission", _texture.IntEmission);
            }
        }

        protected override void SetMeasurementData(MeasurementData measurementData)
        {
            // The base runs first so its own handling of the data is applied before texture values
            // are added.
            base.SetMeasurementData(measurementData);

            // Missing or empty texture data returns early and leaves any existing Texture as it
            // was.
            if (measurementData.TextureData == null || measurementData.TextureData.Count == 0) return;

            // SA15 acts as the marker: without it no texture is set, even if other codes such as
            // Graininess are present. Short codes map to full names, for example SA45 to
            // SparklingArea45 and SI75 to SparklingIntensity75. Assigning through Texture rather
            // than the field also stores them via AddTextureValue.
            if (measurementData.GetTextureData("SA15") != null)
                Texture = new BYKmaciTextureInfo
                {
                    Graininess = measurementData.GetTextureData("Graininess"),
                    SparklingArea15 = measurementData.GetTextureData("SA15"),
                    SparklingArea45 = measurementData.GetTextureData("SA45"),
                    SparklingArea75 = measurementData.GetTextureData("SA75"),

                    SparklingGrade15 = measurementData.GetTextureData("SG15"),
                    SparklingGrade45 = measurementData.GetTextureData("SG45"),
                    SparklingGrade75 = measurementData.GetTextureData("SG75"),

                    SparklingIntensity15 = measurementData.GetTextureData("SI15"),
                    SparklingIntensity45 = measurementData.GetTextureData("SI45"),
                    SparklingIntensity75 = measurementData.GetTextureData("SI75"),

                    IntEmission = measurementData.GetTextureData("IntEmission")
                };
        }
    }
}
