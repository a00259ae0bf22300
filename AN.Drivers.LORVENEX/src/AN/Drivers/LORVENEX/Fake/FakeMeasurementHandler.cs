/*
 * Supplies simulated measurements from XML files in a folder under the user's personal directory.
 * EnsureDataFolder must run first: it creates the folder, seeds ten random files when it has no
 * matching files, and loads the next-file index from a tracker text file into static state.
 * GetNextMeasurement then takes the file at that index in creation-time order, advances and saves
 * the index, and turns the file's contents into a worklist record plus a geometry-keyed
 * reflectance dictionary. Random spectra come from a damped random walk clamped to [0, 1].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Info;
using System.Diagnostics;

namespace AN.Drivers.LORVENEX.Fake
{
	public static class FakeMeasurementHandler
	{
		private static readonly string _dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "JaltaVan", "FakeBYK-Maci");
		/// <summary>
		/// The first five seeded files get solid textures and the last five get effect textures.
		/// </summary>
		const int _intialMeasurements = 10;

		/// <summary>
		/// Position in the creation-time-ordered file list. It is shared by all callers and
		/// mirrored in the tracker file, so it survives restarts.
		/// </summary>
		private static int _currentFile = 0;
		private static readonly string FILE_EXTENSION = "fakebmi";

		private static string NextMeasurementTrackerFilePath => Path.Combine(_dataFolder, $"1-nextMeasurement.txt");

		private static Random _random = new Random();

		public static void EnsureDataFolder()
		{
			Console.WriteLine(_dataFolder);
			if (!Directory.Exists(_dataFolder))
            {
				Directory.CreateDirectory(_dataFolder);
			}

			// Seeding only happens when the folder has no matching files, so existing files are
			// never replaced.
			if (Directory.GetFiles(_dataFolder, $"*.{FILE_EXTENSION}").Length == 0)
			{
				CreateInitialMeasurementFiles();
			}

			if (!File.Exists(NextMeasurementTrackerFilePath))
            {
				File.WriteAllText(NextMeasurementTrackerFilePath, _currentFile.ToString());
            }
            else
            {
				// If parsing fails, TryParse sets the index to 0, so reading restarts at the first
				// file.
				if (!int.TryParse(File.ReadAllText(NextMeasurementTrackerFilePath), out _currentFile))
                {
					Trace.TraceError($"Can't convert text in {NextMeasurementTrackerFilePath} to a number.");
                }

			}
		}

		public static void GetNextMeasurement(ref KeyValuePair<WorkListRecord, Dictionary<GeometryCode, double[]>> nextMeasurement, ref BYKmacOEMTexture nextTexture)
		{
			var i = 0;
			FakeBYKMaciTestMeasurement measurement = null;
			var serializer = new XmlSerializer(typeof(FakeBYKMaciTestMeasurement));
			//read one file. 
			var di = new DirectoryInfo(_dataFolder);
			// Ordering by creation time gives the saved index a stable meaning between calls.
			var filesInfo = di.GetFiles($"*.{FILE_EXTENSION}").OrderBy(p => p.CreationTime).ToArray();
			// -1 for an empty folder.
			var lastFileIndex = filesInfo.Length -1;

			foreach (var fileInfo in filesInfo)
			{
				// Takes the file at the saved index, or the last file if the index is past the
				// end. Example with 10 files: index 3 reads the fourth file and saves 4, and index
				// 9 reads the last file and saves 0. A stale index of 15 also stops at the last
				// file and resets to 0.
				if (i == _currentFile || i >= lastFileIndex)
				{
					// increment for next measurement.
					_currentFile++;
					if (i >= lastFileIndex)
					{
						_currentFile = 0;
					}
					// The index is saved before the file is read, so a later run continues with
					// the following file.
					File.WriteAllText(NextMeasurementTrackerFilePath, _currentFile.ToString());

					using (var reader = new StreamReader(fileInfo.FullName))
					{
						measurement = serializer.Deserialize(reader) as FakeBYKMaciTestMeasurement;
					}
					break;
				}
				i++;
			}

			// This covers an empty folder, where the loop never runs. The random fallback is an
			// effect measurement and is not written to disk.
			if (measurement == null)
			{
				// this should not happen. but just to make sure there is one.
				measurement = CreateRandomMeasurment(true);
			}
			nextMeasurement = ConvertTestMeasurementToActual(measurement);
			// Copies the texture field by field into a new instance, so the caller gets its own
			// object.
			nextTexture = new BYKmacOEMTexture()
			{
				IntEmission = measurement.Texture.IntEmission,
				Coarseness = measurement.Texture.Coarseness,
				DiffuseCoarseness = measurement.Texture.DiffuseCoarseness,
				Glints25 = measurement.Texture.Glints25,
				Glints45 = measurement.Texture.Glints45,
				Glints75 = measurement.Texture.Glints75,
				Graininess = measurement.Texture.Graininess,
				SparklingArea15 = measurement.Texture.SparklingArea15,
				SparklingGrade15 = measurement.Texture.SparklingGrade15,
				SparklingIntensity15 = measurement.Texture.SparklingIntensity15,
				SparklingArea45 = measurement.Texture.SparklingArea45,
				SparklingGrade45 = measurement.Texture.SparklingGrade45,
				SparklingIntensity45 = measurement.Texture.SparklingIntensity45,
				SparklingArea75 = measurement.Texture.SparklingArea75,
				SparklingGrade75 = measurement.Texture.SparklingGrade75,
				SparklingIntensity75 = measurement.Texture.SparklingIntensity75
			};
		}

		static void CreateInitialMeasurementFiles()
		{
			for (int i = 0; i < _intialMeasurements; i++)
			{
				// i > 4 gives effect textures for indexes 5 to 9.
				var m = CreateRandomMeasurment(i > 4);
				// For example, i = 0 gives "FakeBYK-Maci-Measurement1solid" and i = 7 gives
				// "FakeBYK-Maci-Measurement8effect". The same name, with the extension added,
				// becomes the file name.
				m.Name = $"FakeBYK-Maci-Measurement{i + 1}{(i > 4 ? "effect" : "solid")}";
				var serializer = new XmlSerializer(typeof(FakeBYKMaciTestMeasurement));
				using (var writer = new StreamWriter(Path.Combine(_dataFolder, m.Name + "." + FILE_EXTENSION)))
				{
					serializer.Serialize(writer, m);
				}
			}
		}

		private static KeyValuePair<WorkListRecord, Dictionary<GeometryCode, double[]>> ConvertTestMeasurementToActual(FakeBYKMaciTestMeasurement measurement)
		{
			// The timestamp is the time of this call, not the time the file was created.
			var record = new WorkListRecord
			{
				Timestamp = DateTime.Now,
				Name = measurement.Name
			};
			FillWorklistRecord(record, measurement.Texture);
			var reflection = new Dictionary<GeometryCode, double[]>();
			foreach (var kvp in measurement.Reflections)
			{
				reflection.Add(kvp.Key, kvp.Value);
			}

			return new KeyValuePair<WorkListRecord, Dictionary<GeometryCode, double[]>>(record, reflection);
		}

		private static FakeBYKMaciTestMeasurement CreateRandomMeasurment(bool effect)
		{
			// The timestamp only goes down to the second, so two measurements made in the same
			// second get the same name.
			var name = $"FakeMeasurement-{DateTime.Now:yyyy-MM-dd_HH-mm-ss}";
			var spectrum = GenerateRandomSpectrum(
				new GeometryCode[] {
					GeometryCode.GeoMin15,
					GeometryCode.GeoPlus15,
					GeometryCode.Geo25,
					GeometryCode.Geo45,
					GeometryCode.Geo75,
					GeometryCode.Geo110 }
				);
			var texture = effect ? GetEffectTextures() : GetSolidTextures();
			return new FakeBYKMaciTestMeasurement(name, spectrum , texture);
		}

		private static BYKmacOEMTexture GetSolidTextures()
		{
			// Solid measurements keep every texture value at its default.
			return new BYKmacOEMTexture();
		}

		private static BYKmacOEMTexture GetEffectTextures()
		{
			// Each random value falls in [0, scale) for its multiplier, for example Coarseness in
			// [0, 9). IntEmission is fixed at 0.2.
			return new BYKmacOEMTexture
			{
				Coarseness = _random.NextDouble() * 9,
				DiffuseCoarseness = _random.NextDouble() * 6,
				Glints25 = _random.NextDouble() * 9,
				Glints45 = _random.NextDouble() * 9,
				Glints75 = _random.NextDouble() * 9,
				Graininess = _random.NextDouble() * 10,
				IntEmission = 0.2,
				SparklingArea15 = _random.NextDouble() * 30,
				SparklingArea45 = _random.NextDouble() * 30,
				SparklingArea75 = _random.NextDouble() * 30,
				SparklingGrade15 = _random.NextDouble() * 5,
				SparklingGrade45 = _random.NextDouble() * 5,
				SparklingGrade75 = _random.NextDouble() * 5,
				SparklingIntensity15 = _random.NextDouble() * 10,
				SparklingIntensity45 = _random.NextDouble() * 10,
				SparklingIntensity75 = _random.NextDouble() * 10
			};
		}

		private static Dictionary<GeometryCode, double[]> GenerateRandomSpectrum(GeometryCode[] geometries)
		{
			var result = new Dictionary<GeometryCode, double[]>();
			// The first geometry's starting level decides the trend. Below 0.5, each next
			// geometry's level is multiplied by 1.00 to 1.39 (Next excludes its upper bound).
			// Otherwise it is multiplied by 0.60 to 0.99. For example, 0.3 × 1.20 gives 0.36 for
			// the next geometry.
			var first = _random.NextDouble(); 
			bool firstIsBright = first < 0.5;
			var start = first < 0.5 ? 100 : 60;
			var stop = firstIsBright ? 140 : 100;
			foreach(var g in geometries)
            {
				var r = CreateRandom(first, 0.0, 1.0);
				result.Add(g, r);
				// Math.Min caps the level at 1 so that rising levels stay in range.
				first = Math.Min(1, first * (_random.Next(start, stop) / 100.0));
			}
			return result;
		}

		private static double[] CreateRandom(double start, double min, double max, double dampening = 0.95)
		{
			// Dampening must lie in [0, 1]. Otherwise the smoothing below would not stay between
			// the previous value and the new random draw.
			if (0 > dampening || 1 < dampening)
			{
				throw new ArgumentOutOfRangeException(nameof(dampening), dampening, "Dampening must be within [0-1]");
			}
			// Each spectrum has 31 points.
			var r = new double[31];
			var maxVariation = max - min;
			double value = start;
			var inverseDampening = 1.0 - dampening;
			for (int i = 0; i < r.Length; i++)
			{
				double nr = _random.NextDouble();
				// Exponential smoothing: each point moves 5% of the way toward a fresh random
				// draw. For example, with value 0.4 and draw 0.9: 0.05 × 0.9 + 0.95 × 0.4 = 0.425.
				value = inverseDampening * nr + dampening * value;
				// The value is scaled into [min, max] and then clamped to [0, 1] as a reflectance.
				r[i] = Clamp(min + maxVariation * value, 0.0, 1.0);
			}
			return r;
		}

		/// <summary>
		/// Returns min when the value is below it, max when the value is above it, and the value
		/// itself otherwise.
		/// </summary>
		private static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
		{
			if (val.CompareTo(min) < 0) return min;
			if (val.CompareTo(max) > 0) return max;
			return val;
		}
		/// <summary>
		/// Copies every texture value onto the worklist record.
		/// </summary>
		private static void FillWorklistRecord(WorkListRecord record, BYKmacOEMTexture textureData)
		{
			record.Coarseness = textureData.Coarseness;
			record.DiffuseCoarseness = textureData.DiffuseCoarseness;
			record.Glints25 = textureData.Glints25;
			record.Glints45 = textureData.Glints45;
			record.Glints75 = textureData.Glints75;
			record.Graininess = textureData.Graininess;
			record.IntEmission = textureData.IntEmission;
			record.SparklingArea15 = textureData.SparklingArea15;
			record.SparklingArea45 = textureData.SparklingArea45;
			record.SparklingArea75 = textureData.SparklingArea75;
			record.SparklingGrade15 = textureData.SparklingGrade15;
			record.SparklingGrade45 = textureData.SparklingGrade45;
			record.SparklingGrade75 = textureData.SparklingGrade75;
			record.SparklingIntensity15 = textureData.SparklingIntensity15;
			record.SparklingIntensity45 = textureData.SparklingIntensity45;
			record.SparklingIntensity75 = textureData.SparklingIntensity75;
		}
    }
}
