/*
 * Holds one simulated measurement in an XML-serializable form: a name, a texture and one
 * reflectance array for each of six geometries. The constructor unpacks a geometry-keyed
 * dictionary into the six array properties, and Reflections rebuilds a dictionary from them on
 * each read, so the serializer only handles plain arrays.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Info;

namespace AN.Drivers.LORVENEX.Fake
{
	[System.Serializable()]
	public class FakeBYKMaciTestMeasurement
	{
		public string Name { get; set; }
		public BYKmacOEMTexture Texture { get; set; }
		public double[] Reflection15Min { get; set; }
		public double[] Reflection15Plus { get; set; }
		public double[] Reflection25 { get; set; }
		public double[] Reflection45 { get; set; }
		public double[] Reflection75 { get; set; }
		public double[] Reflection110 { get; set; }

		/// <summary>
		/// Kept out of the XML because the six array properties already hold the data. Each read
		/// builds a new dictionary that holds the same array instances.
		/// </summary>
		[XmlIgnore]
		public Dictionary<GeometryCode, double[]> Reflections
		{
			get
			{
				return new Dictionary<GeometryCode, double[]>(){
					{ GeometryCode.GeoMin15, Reflection15Min },
					{ GeometryCode.GeoPlus15, Reflection15Plus },
					{ GeometryCode.Geo25, Reflection25 },
					{ GeometryCode.Geo45, Reflection45 },
					{ GeometryCode.Geo75, Reflection75 },
					{ GeometryCode.Geo110, Reflection110 }
				};
			}
		}
		public FakeBYKMaciTestMeasurement() { }

		public FakeBYKMaciTestMeasurement(string name, Dictionary<GeometryCode, double[]> reflection, BYKmacOEMTexture texture)
		{
			Name = name;
			Texture = texture;
			foreach (var kvp in reflection)
			{
				// A geometry key outside these six cases is ignored, and a geometry missing from
				// the input leaves its property null.
				switch (kvp.Key)
				{
					case GeometryCode.GeoMin15:
						Reflection15Min = kvp.Value;
						break;
					case GeometryCode.GeoPlus15:
						Reflection15Plus = kvp.Value;
						break;
					case GeometryCode.Geo25:
						Reflection25 = kvp.Value;
						break;
					case GeometryCode.Geo45:
						Reflection45 = kvp.Value;
						break;
					case GeometryCode.Geo75:
						Reflection75 = kvp.Value;
						break;
					case GeometryCode.Geo110:
						Reflection110 = kvp.Value;
						break;
				}
			}
		}
	}
}
