/*
 * Runs BYKmacIFakeDriver on a sample file copied into a folder under the user's Personal folder.
 * It checks the spectrum, texture and worklist values the fake reports and checks that the fake
 * refuses a connection found by BYKmacIDriver. The folder is prepared before the driver starts and
 * restored in the finally block, so a folder that was already there, and its parent, come out as
 * they were.
 */
using System;
using System.IO;
using System.Linq;
using AN.Drivers.LORVENEX.Enums;
using AN.Drivers.LORVENEX.Exceptions;
using AN.Drivers.LORVENEX.Fake;
using Xunit;

namespace AN.Drivers.LORVENEX.Tests
{
    public class FakeDriverTests
    {
        [Fact]
        public void MeasuresFromItsSampleFile()
        {
            // the fake driver reads its samples from this folder; an existing one is set aside meanwhile
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "JaltaVan", "FakeBYK-Maci");
            var aside = folder + ".test-aside";
            // This is read before CreateDirectory, which also creates the parent, so the finally
            // block deletes the parent only when this test made it.
            var parentExisted = Directory.Exists(Path.GetDirectoryName(folder));
            if (Directory.Exists(folder)) Directory.Move(folder, aside);
            try
            {
                Directory.CreateDirectory(folder);
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleData", "BlueMetallic.fakebmi"),
                          Path.Combine(folder, "BlueMetallic.fakebmi"));
                using (var fake = new BYKmacIFakeDriver())
                {
                    // Single requires the fake to report exactly one instrument; none or several
                    // fail here.
                    var connection = fake.GetInstruments(true).Single();
                    fake.Connect(connection);
                    Assert.True(fake.TakeMeasurementColorAndTexture());
                    var spectrum = fake.GetMeasurementSpectro()[GeometryCode.Geo45];
                    // The third argument is xUnit's precision, so both values are rounded to 9
                    // decimal places before they are compared.
                    Assert.Equal(0.4, spectrum[0], 9);
                    Assert.Equal(0.1, spectrum[30], 9);
                    Assert.Equal(5.6, fake.GetOEMTextureValues().Coarseness, 9);
                    Assert.Equal("BlueMetallic", fake.GetWorkListRecord(0).Name);

                    using (var mac = new BYKmacIDriver())
                    {
                        var real = mac.GetInstruments(true).Single();
                        Assert.Throws<BYKConnectionException>(() => fake.Connect(real));
                    }
                }
            }
            finally
            {
                // The recursive delete has to come before the move back, because Directory.Move
                // fails when the target folder exists.
                Directory.Delete(folder, true);
                if (Directory.Exists(aside)) Directory.Move(aside, folder);
                if (!parentExisted) Directory.Delete(Path.GetDirectoryName(folder));
            }
        }
    }
}
