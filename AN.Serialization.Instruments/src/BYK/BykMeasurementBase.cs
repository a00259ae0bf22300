namespace AN.Serialization.Instruments.BYK
{
    using Newtonsoft.Json;

    /// <summary>
    /// The base class for BYK Measurements
    /// </summary>
    public abstract class BykMeasurementBase : MeasurementBase
    {
        /// <summary>
        ///     Catalog Number
        /// </summary>
        private string _catalogNr;

        /// <summary>
        ///     Panel Contact (Okay)
        /// </summary>
        private bool? _panelContactOkay;

        /// <summary>
        ///     Body Temperature
        /// </summary>
        private double? _bodyTemperature;

        /// <summary>
        ///     Panel Temperature
        /// </summary>
        private double? _panelTemperature;

        /// <summary>
        ///     Initializes a new instance of the <see cref="BykMeasurementBase"/> class.
        /// </summary>
        /// <param name="version"> version of this class, e.g. "1.0" </param>
        /// <param name="instrumentType"> type of the instrument </param>
        protected BykMeasurementBase(string version, InstrumentType instrumentType)
            : base(version, instrumentType, null)
        {
        }

        /// <summary>
        ///     Gets or sets the catalog number.<br />
        ///     This is the totally free assigned catalog number by the applicator
        /// </summary>
        public string CatalogNumber
        {
            get
            {
                string tmp;
                // The tag store takes precedence over the cached field, so a value written
                // directly to Instrument under "CatalogNr" is returned here even if this setter
                // was never called.
                if (Instrument.TryGet("CatalogNr", out tmp))
                {
                    _catalogNr = tmp;
                }

                // If the key is missing or TryGet fails, the last value set through this property
                // is returned, which is null on a fresh instance.
                return _catalogNr;
            }

            set
            {
                _catalogNr = value;
                // The field and the store are written together, so the getter returns the same
                // value afterwards whether or not the key is found.
                Instrument.Add("CatalogNr", _catalogNr);
            }
        }

        /// <summary>
        ///     Gets or sets the PanelContact (Okay).<br />
        ///     This indicates if there was a panel contact (true) or not (false)
        /// </summary>
        public bool? PanelContactOkay
        {
            get
            {
                bool tmp;
                // A stored value that TryGet cannot produce as a bool is ignored, and the
                // previously cached value is returned instead.
                if (Instrument.TryGet("PanelContactOkay", out tmp))
                {
                    _panelContactOkay = tmp;
                }

                return _panelContactOkay;
            }

            set
            {
                _panelContactOkay = value;
                // The nullable is boxed explicitly, so a null assignment is passed to the store as
                // a null object rather than being dropped.
                Instrument.Add("PanelContactOkay", (object)_panelContactOkay);
            }
        }

        /// <summary>
        ///     Gets or sets the Body Temperature.<br />
        ///     This contains the body temperature of the instrument in °C
        /// </summary>
        public double? BodyTemperature
        {
            get
            {
                double tmp;
                if (Instrument.TryGet("BodyTemperature", out tmp))
                {
                    _bodyTemperature = tmp;
                }

                return _bodyTemperature;
            }

            set
            {
                _bodyTemperature = value;
                // Boxing the double? hands the store either a boxed double or null, matching what
                // TryGet reads back as double.
                Instrument.Add("BodyTemperature", (object)_bodyTemperature);
            }
        }

        /// <summary>
        ///     Gets or sets the Panel Temperature.<br />
        ///     This contains the plate temperature of the instrument in °C
        /// </summary>
        public double? PanelTemperature
        {
            get
            {
                double tmp;
                if (Instrument.TryGet("PanelTemperature", out tmp))
                {
                    _panelTemperature = tmp;
                }

                return _panelTemperature;
            }

            set
            {
                _panelTemperature = value;
                Instrument.Add("PanelTemperature", (object)_panelTemperature);
            }
        }

        /// <summary>
        /// Gets the texture values as an FenbelixTexture
        /// </summary>
        /// <returns>FenbelixTexture nullable with all information</returns>
        protected AM6iTextureInfo GetFenbelixTexture()
        {
            var coarseness = GetTextureValue("Coarseness");
            var diffuseCoarseness = GetTextureValue("DiffuseCoarseness");
            var glints25 = GetTextureValue("Glints25");
            var glints45 = GetTextureValue("Glints45");
            var glints75 = GetTextureValue("Glints75");

            // Null is returned only when all five values are absent, so one present value such as
            // Glints45 yields an object with the other four left null.
            if (coarseness == null && diffuseCoarseness == null && glints25 == null && glints45 == null && glints75 == null)
            {
                return null;
            }

            return new AM6iTextureInfo
            {
                Coarseness = coarseness,
                DiffuseCoarseness = diffuseCoarseness,
                Glints25 = glints25,
                Glints45 = glints45,
                Glints75 = glints75
            };
        }

        /// <summary>
        /// Sets the FenbelixTexture to the texture values
        /// </summary>
        /// <param name="fenbelixTexture">FenbelixTexture </param>
        protected void SetFenbelixTexture(AM6iTextureInfo fenbelixTexture)
        {
            // A null texture removes all five keys, which makes GetFenbelixTexture return null
            // afterwards instead of a stale object.
            if (fenbelixTexture == null)
            {
                DeleteTextureValue("Coarseness");
                DeleteTextureValue("DiffuseCoarseness");
                DeleteTextureValue("Glints25");
                DeleteTextureValue("Glints45");
                DeleteTextureValue("Glints75");
                return;
            }

            // Each value is written separately, so a single null member does not delete the other
            // keys on its own.
            AddTextureValue("Coarseness", fenbelixTexture.Coarseness);
            AddTextureValue("DiffuseCoarseness", fenbelixTexture.DiffuseCoarseness);
            AddTextureValue("Glints25", fenbelixTexture.Glints25);
            AddTextureValue("Glints45", fenbelixTexture.Glints45);
            AddTextureValue("Glints75", fenbelixTexture.Glints75);
        }
    }
}
