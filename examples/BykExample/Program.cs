/*
 * Lists the instruments the driver finds and connects to the first one. It prints that
 * instrument's serial and catalog numbers, takes one colour measurement and prints the 45° L*a*b*
 * values and the 45° reflectance curve. The process exits with 1 when the list is empty and with 0
 * after printing.
 */
using System;
using System.Linq;
using AN.Drivers.LORVENEX;
using AN.Drivers.LORVENEX.Enums;

namespace BykExample
{
    /// <summary>
    /// Lists the BYK-mac i instruments, connects to the first one and takes a colour measurement.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            // The using block disposes the driver on both return paths, including the early exit
            // when nothing is found.
            using (var driver = new BYKmacIDriver())
            {
                // ToList takes one snapshot that the print loop, the count check and
                // instruments[0] all read, so the sequence is enumerated only once.
                var instruments = driver.GetInstruments(true).ToList();
                foreach (var instrument in instruments)
                    Console.WriteLine($"{instrument.ID}: serial {instrument.SerialNumber}, catalog {instrument.CatalogNumber}, port {instrument.USBPort}");
                if (instruments.Count == 0)
                {
                    Console.WriteLine("No BYK-mac i found.");
                    // Checked after printing, so an empty list prints only this message before the
                    // exit.
                    return 1;
                }

                driver.Connect(instruments[0]);
                var info = driver.GetInstrumentInfo();
                Console.WriteLine($"Connected: serial {info.SerialNumber}, catalog {info.CatalogNumber}");

                driver.TakeMeasurementColor();
                var lab = driver.GetLastMeasurementLabValues();
                Console.WriteLine($"L*a*b* 45°: {lab.Lab45[0]:F2} {lab.Lab45[1]:F2} {lab.Lab45[2]:F2}");
                var spectrum = driver.GetMeasurementSpectro()[GeometryCode.Geo45];
                Console.WriteLine("Reflectance 45° (400-700 nm): " + string.Join(" ", spectrum.Select(r => r.ToString("F3"))));
                return 0;
            }
        }
    }
}
