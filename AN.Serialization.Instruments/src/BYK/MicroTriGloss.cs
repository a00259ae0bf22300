namespace AN.Serialization.Instruments.BYK
{
    using System.Collections.Generic;

    /// <summary>
    /// Contains the measurement information of the BYK MicroTriGloss
    /// </summary>
    public class MicroTriGloss : MeasurementBase
    {
        /// <summary>
        ///     Catalog Number
        /// </summary>
        private string _catalogNr;

        /// <summary>
        ///     Layer thickness
        /// </summary>
        private int? _layerThickness;

        /// <summary>
        ///     Description of panel
        /// </summary>
        private string _panelType;

        /// <summary>
        /// Initializes a new instance of the <see cref="MicroTriGloss"/> class.
        /// </summary>
        public MicroTriGloss()
            : base("1.0", InstrumentType.MicroTriGloss, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MicroTriGloss"/> class.
        /// </summary>
        /// <param name="gloss">Gloss-Information</param>
        public MicroTriGloss(List<GlossInfo> gloss)
            : this()
        {
            // The list reference is stored as given after this() has run, so a null list is
            // accepted without any check.
            Gloss = gloss;
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="MicroTriGloss"/> class.
        /// </summary>
        /// <param name="gloss20">Gloss value for the angle 20</param>
        /// <param name="gloss60">Gloss value for the angle 60</param>
        /// <param name="gloss85">Gloss value for the angle 85</param>
        public MicroTriGloss(double gloss20, double gloss60, double gloss85)
            : this()
        {
            // The list always holds three entries in the order 20, 60 and 85 degrees, each pairing
            // an angle with its gloss value.
            Gloss = new List<GlossInfo>
                        {
                            new GlossInfo(GlossGeometryDefinitions.TriGlossGeo20, gloss20),
                            new GlossInfo(GlossGeometryDefinitions.TriGlossGeo60, gloss60),
                            new GlossInfo(GlossGeometryDefinitions.TriGlossGeo85, gloss85)
                        };
        }

        #region  Properties

        /// <summary>
        /// Gets or sets the catalog number.<br />
        ///     This is the totally free assigned catalog number by the applicator
        /// </summary>
        public string CatalogNumber
        {
            get
            {
                string tmp;
                if (Instrument.TryGet("CatalogNr", out tmp))
                {
                    this._catalogNr = tmp;
                }

                return this._catalogNr;
            }

            set
            {
                this._catalogNr = value;
                Instrument.Add("CatalogNr", this._catalogNr);
            }
        }

        /// <summary>
        /// Gets or sets the layer thickness.
        /// </summary>
        public int? LayerThickness
        {
            get
            {
                int value;
                // The layer thickness uses the shared GlobalConstants key through TryGetTagValue
                // rather than a literal instrument key like "CatalogNr".
                if (this.TryGetTagValue(GlobalConstants.LayerThickness, out value))
                {
                    this._layerThickness = value;
                }

                return this._layerThickness;
            }

            set
            {
                this._layerThickness = value;
                // The explicit object cast sends a null thickness to the store as null and keeps
                // the nullable int boxed in the same form that the getter reads back as int.
                this.AddTagValue(GlobalConstants.LayerThickness, (object)this._layerThickness);
            }
        }

        /// <summary>
        /// Gets or sets the type of the panel.
        /// </summary>
        public string PanelType
        {
            get
            {
                string value;
                if (this.TryGetTagValue(GlobalConstants.PanelType, out value))
                {
                    this._panelType = value;
                }

                return this._panelType;
            }

            set
            {
                this._panelType = value;
                this.AddTagValue(GlobalConstants.PanelType, this._panelType);
            }
        }

        #endregion
    }
}
