using AN.Serialization.Measurement;
using System;
using System.Globalization;

namespace AN.Serialization.Instruments.Variable
{
	/// <summary>
	/// Like <see cref="Measurement"/>, but with special tags to support the newer AMX A or AMX A Lite instruments.
	/// </summary>
	public class AmxMeasurement : MeasurementBase
	{
		#region Versions

		/// <summary>
		/// Marks the older format whose contact and motion faults are stored as integers. New
		/// instances are built with _VERSION, so the integer branches apply only when Version reads
		/// 1.0.
		/// </summary>
		private const string _VERSION1 = "1.0";
		private const string _VERSION = "1.1";

		#endregion

		#region Private Fields

		private FenbelixTextureInfo _fenbelixTexture;
		private OemTextureInfo _texture;

		/// <summary>
		/// Inclusive lower bound of the Lite catalog range.
		/// </summary>
		private const int _amxLiteCatalogNumberLower = 200;
		/// <summary>
		/// Exclusive upper bound of the Lite catalog range.
		/// </summary>
		private const int _amxLiteCatalogNumberUpper = 250;

		#endregion

		#region Constructors

		/// <summary>
		/// Like <see cref="Measurement"/>, but with special tags to support the newer AMX A or AMX A Lite instruments.
		/// </summary>
		public AmxMeasurement()
			: base(_VERSION, InstrumentType.AMX)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Fenbelix Texture results.
		/// </summary>
		public FenbelixTextureInfo FenbelixTexture
		{
			get 
			{
				// Lazy read: tags are converted only on first access, or again while the
				// conversion still returns null.
				return this._fenbelixTexture ?? (this._fenbelixTexture = this.GetFenbelixTexture());
			}

			set 
			{
				// The cache and the tags are both updated, so they agree after a set.
				this._fenbelixTexture = value;
				this.SetFenbelixTexture(this._fenbelixTexture);
			}
		}

		/// <summary>
		/// OEM Texture results.
		/// </summary>
		public OemTextureInfo Texture
		{
			get 
			{
				// Once a texture is cached, the tags are not read again. If all ten values are
				// missing, the result stays null and the tags are read again on every call.
				if (this._texture != null)
					return this._texture;

				dynamic graininess = this.GetTextureValue("Graininess");
				dynamic area15 = this.GetTextureValue("SparklingArea15");
				dynamic area45 = this.GetTextureValue("SparklingArea45");
				dynamic area75 = this.GetTextureValue("SparklingArea75");

				dynamic grade15 = this.GetTextureValue("SparklingGrade15");
				dynamic grade45 = this.GetTextureValue("SparklingGrade45");
				dynamic grade75 = this.GetTextureValue("SparklingGrade75");

				dynamic intensity15 = this.GetTextureValue("SparklingIntensity15");
				dynamic intensity45 = this.GetTextureValue("SparklingIntensity45");
				dynamic intensity75 = this.GetTextureValue("SparklingIntensity75");

				// One value present is enough to build the object, and any missing values stay
				// null inside it.
				if (graininess != null || area15 != null || area45 != null || area75 != null || grade15 != null || grade45 != null || grade75 != null ||
						intensity15 != null || intensity45 != null || intensity75 != null)
				{
					this._texture = new OemTextureInfo()
					{
						Graininess = graininess,
						SparklingArea15 = area15,
						SparklingArea45 = area45,
						SparklingArea75 = area75,
						SparklingGrade15 = grade15,
						SparklingGrade45 = grade45,
						SparklingGrade75 = grade75,
						SparklingIntensity15 = intensity15,
						SparklingIntensity45 = intensity45,
						SparklingIntensity75 = intensity75
					};
				}

				return this._texture;
			}

			set
			{
				// The cache is assigned before the tags are written, so the getter returns this
				// instance rather than rebuilding it from tags.
				this._texture = value;

				if (this._texture == null)
				{
					// Assigning null removes all ten texture tags, so a later read finds none and
					// returns null.
					this.DeleteTextureValue("Graininess");
					this.DeleteTextureValue("SparklingArea15");
					this.DeleteTextureValue("SparklingArea45");
					this.DeleteTextureValue("SparklingArea75");

					this.DeleteTextureValue("SparklingGrade15");
					this.DeleteTextureValue("SparklingGrade45");
					this.DeleteTextureValue("SparklingGrade75");

					this.DeleteTextureValue("SparklingIntensity15");
					this.DeleteTextureValue("SparklingIntensity45");
					this.DeleteTextureValue("SparklingIntensity75");
				}
				else
				{
					this.AddTextureValue("Graininess", this._texture.Graininess);
					this.AddTextureValue("SparklingArea15", this._texture.SparklingArea15);
					this.AddTextureValue("SparklingArea45", this._texture.SparklingArea45);
					this.AddTextureValue("SparklingArea75", this._texture.SparklingArea75);

					this.AddTextureValue("SparklingGrade15", this._texture.SparklingGrade15);
					this.AddTextureValue("SparklingGrade45", this._texture.SparklingGrade45);
					this.AddTextureValue("SparklingGrade75", this._texture.SparklingGrade75);

					this.AddTextureValue("SparklingIntensity15", this._texture.SparklingIntensity15);
					this.AddTextureValue("SparklingIntensity45", this._texture.SparklingIntensity45);
					this.AddTextureValue("SparklingIntensity75", this._texture.SparklingIntensity75);
				}
			}
		}

		/// <summary>
		/// Body temperature, in degrees Celcius.
		/// </summary>
		public double? BodyTemperature
		{
			get
			{
				return this.GetTagOrInstrumentValue("BodyTemperature");
			}

			set
			{
				// Written to the instrument values, not the tags. The getter reads either source
				// through GetTagOrInstrumentValue.
				this.Instrument.Add("BodyTemperature", value);
			}
		}

		/// <summary>
		/// Panel temperature, in degrees Celcius.
		/// </summary>
		public double? PanelTemperature
		{
			get
			{
				object Result = this.GetTagOrInstrumentValue("PanelTemperature");
				if (Result == null)
					return null;

				// A string value may use a comma as the decimal separator. It is normalised to a
				// dot and parsed invariantly, so "21,5" gives 21.5 whatever the current culture.
				string s = Result as string;
				if (s != null)
					return double.Parse(s.Replace(',', '.'), NumberFormatInfo.InvariantInfo);
				else
					return (double?)(dynamic)Result;
			}

			set
			{
				this.AddTagValue("PanelTemperature", value);
			}
		}

		/// <summary>
		/// Body humidity
		/// </summary>
		public double? BodyHumidity
		{
			get
			{
				object Result = this.GetTagOrInstrumentValue("BodyHumidity");
				if (Result == null)
					return null;

				// Same comma handling as PanelTemperature: "45,0" gives 45.0.
				string s = Result as string;
				if (s != null)
					return double.Parse(s.Replace(',', '.'), NumberFormatInfo.InvariantInfo);
				else
					return (double?)(dynamic)Result;
			}

			set
			{
				this.Instrument.Add("BodyHumidity", value);
			}
		}

		/// <summary>
		/// Fluorescence indication (UV brightener). If fluorescence is not available
		/// on the instrument model, the value will be null (unknown).
		/// </summary>
		public int? Fluorescence
		{
			get
			{
				// A present value is cast to int. A missing value stays null, meaning fluorescence
				// is unknown.
				dynamic Result = this.GetTagOrInstrumentValue(GlobalConstants.Fluorescence);
				if (Result != null)
					return (int)Result;

				return null;
			}

			set
			{
				this.AddTagValue(GlobalConstants.Fluorescence, value);
			}
		}

		/// <summary>
		/// Indicates if panel presented is making contact with instrument.
		/// </summary>
		public bool? PanelContactOkay
		{
			get
			{
				int? i;

				// Only version 1.0 data is read through the integer ContactFault tag, where 0
				// means contact is okay. Any other version, or a 1.0 record without that tag,
				// falls back to the boolean PanelContactOkay value.
				if (_VERSION1.Equals(this.Version, StringComparison.OrdinalIgnoreCase) && this.TryGetTagOrInstrumentValue("ContactFault", out i))
					return i == 0;
				else
					return this.GetTagOrInstrumentValue("PanelContactOkay");
			}

			set
			{
				this.AddTagValue("PanelContactOkay", value);
			}
		}

		/// <summary>
		/// Indicates if a motion fault has been indicated on the instrument.
		/// </summary>
		public bool? MotionFault
		{
			get
			{
				int? i;

				// The test is inverted compared with contact: in version 1.0 an integer
				// MotionFault of 1 means a fault and any other number means none. Other versions
				// store the value as a boolean.
				if (this.Version.Equals(_VERSION1, StringComparison.OrdinalIgnoreCase) && this.TryGetTagOrInstrumentValue(GlobalConstants.MotionFault, out i))
					return i == 1;
				else
					return this.GetTagOrInstrumentValue(GlobalConstants.MotionFault);
			}

			set
			{
				this.AddTagValue(GlobalConstants.MotionFault, value);
			}
		}

		/// <summary>
		/// Model name of instrument.
		/// </summary>
		public string Model
		{
			get 
			{
				return this.GetTagOrInstrumentValue(GlobalConstants.Model);
			}

			set 
			{
				this.Instrument.Add(GlobalConstants.Model, value);
			}
		}

		/// <summary>
		/// Catalog Number of instrument.
		/// </summary>
		public int? CatalogNumber
		{
			get
			{
				dynamic Result = this.GetTagOrInstrumentValue(GlobalConstants.CatalogNumber);
				if (Result != null)
					return (int)Result;

				return null;
			}

			set
			{
				this.Instrument.Add(GlobalConstants.CatalogNumber, value);
			}
		}

		/// <summary>
		/// If instrument is an AMX A Lite instrument.
		/// </summary>
		public bool IsAmxLite
		{
			get
			{
				int? catalogNumber = this.CatalogNumber;
				// A null CatalogNumber compares false, so an unknown catalog number is never Lite.
				// The range includes 200 and excludes 250: 249 is Lite and 250 is not.
				return catalogNumber >= _amxLiteCatalogNumberLower && catalogNumber < _amxLiteCatalogNumberUpper;
			}
		}

		/// <summary>
		/// Version of libraries of instrument.
		/// </summary>
		public uint? LibraryVersion
		{
			get
			{
				dynamic Result = this.GetTagOrInstrumentValue(GlobalConstants.LibraryVersion);
				if (Result != null)
					return (uint)Result;

				return null;
			}

			set
			{
				this.Instrument.Add(GlobalConstants.LibraryVersion, value);
			}
		}

		/// <summary>
		/// How long until the next calibration is due. If value is negative, calibration is overdue with the given time.
		/// </summary>
		public TimeSpan? CalibrationDueIn
		{
			get
			{
				dynamic Result = this.GetTagOrInstrumentValue(GlobalConstants.CalibrationDueIn);
				if (Result != null)
				{
					// The stored value may already be a TimeSpan or an invariant string such as
					// "1.02:00:00" (1 day 2 hours). A negative string such as "-01:00:00" means
					// calibration is one hour overdue.
					if (Result is TimeSpan)
						return (TimeSpan)Result;
					else
						return TimeSpan.Parse(Result, CultureInfo.InvariantCulture);
				}

				return null;
			}

			set
			{
				this.Instrument.Add(GlobalConstants.CalibrationDueIn, value);
			}
		}

		/// <summary>
		/// How long until next Green Check. Green Check is due whenever equal to or less than zero.
		/// </summary>
		public TimeSpan? GreenCheckDueIn
		{
			get
			{
				dynamic Result = this.GetTagOrInstrumentValue(GlobalConstants.GreenCheckDueIn);
				if (Result != null)
				{
					// Same formats as CalibrationDueIn. Zero or negative means the Green Check is
					// due.
					if (Result is TimeSpan)
						return (TimeSpan)Result;
					else
						return TimeSpan.Parse(Result, CultureInfo.InvariantCulture);
				}

				return null;
			}

			set
			{
				this.Instrument.Add(GlobalConstants.GreenCheckDueIn, value);
			}
		}

		/// <summary>
		/// When last Green Check took place
		/// </summary>
		public DateTime? LastGreenCheck
		{
			get
			{
				dynamic Result = this.GetTagOrInstrumentValue(GlobalConstants.LastGreenCheck);
				if (Result != null)
					return (DateTime?)Result;

				return null;
			}

			set
			{
				this.Instrument.Add(GlobalConstants.LastGreenCheck, value);
			}
		}

		/// <summary>
		/// If the subject has been gloss corrected.
		/// </summary>
		public bool? IsGlossCorrected
		{
			get
			{
				return this.GetTagOrInstrumentValue<bool?>("IsGlossCorrected");
			}

			set 
			{
				this.AddTagValue("IsGlossCorrected", value);
			}
		}

		/// <summary>
		/// If the measurement has been performed on a solid color.
		/// </summary>
		public bool? IsSolid
		{
			get
			{
				return this.GetTagOrInstrumentValue<bool?>(GlobalConstants.IsSolid);
			}

			set
			{
				this.AddTagValue(GlobalConstants.IsSolid, value);
			}
		}

		#endregion

		#region ITag

		/// <summary>
		/// IMeasurement.FenbelixTexture (converted from tags).
		/// </summary>
		protected FenbelixTextureInfo GetFenbelixTexture()
		{
			dynamic coarseness = this.GetTextureValue("Coarseness");
			dynamic diffuseCoarseness = this.GetTextureValue("DiffuseCoarseness");
			dynamic g25 = this.GetTextureValue("Glints25");
			dynamic g45 = this.GetTextureValue("Glints45");
			dynamic g75 = this.GetTextureValue("Glints75");

			// As with the OEM texture, any single value present produces an object, and all five
			// missing gives null.
			if (coarseness != null || diffuseCoarseness != null || g25 != null || g45 != null || g75 != null)
			{
				return new FenbelixTextureInfo()
				{
					Coarseness = coarseness,
					DiffuseCoarseness = diffuseCoarseness,
					Glints25 = g25,
					Glints45 = g45,
					Glints75 = g75
				};
			}
			else
				return null;
		}

		/// <summary>
		/// IMeasurement.FenbelixTexture (converted to tags).
		/// </summary>
		protected void SetFenbelixTexture(FenbelixTextureInfo fenbelixTexture)
		{
			// Null clears all five Fenbelix tags rather than leaving stale values behind.
			if (fenbelixTexture == null)
			{
				this.DeleteTextureValue("Coarseness");
				this.DeleteTextureValue("DiffuseCoarseness");
				this.DeleteTextureValue("Glints25");
				this.DeleteTextureValue("Glints45");
				this.DeleteTextureValue("Glints75");
			}
			else
			{
				this.AddTextureValue("Coarseness", fenbelixTexture.Coarseness);
				this.AddTextureValue("DiffuseCoarseness", fenbelixTexture.DiffuseCoarseness);
				this.AddTextureValue("Glints25", fenbelixTexture.Glints25);
				this.AddTextureValue("Glints45", fenbelixTexture.Glints45);
				this.AddTextureValue("Glints75", fenbelixTexture.Glints75);
			}
		}

		#endregion
	}
}
