using System;
using System.Collections.Generic;
using System.Linq;
using RENNEDOR.Vision.Driver;
using RENNEDOR.Vision.Driver.Model;
using Scale.Drivers.Tests.Helpers;
using Xunit;

namespace Scale.Drivers.Tests
{
    public class RENNEDORVisionScaleTests
    {
        private const string Json = "application/json";

        private static SimulatedDevice StartScale(string options) =>
            new SimulatedDevice("python3", SimulatedDevice.StubPath("rennedor-vision/vision_scale.py") + " " + options);

        /// <summary>
        /// Blocks until the simulator prints its port, or throws after 5 s.
        /// </summary>
        private static RENNEDORVisionScale Connect(SimulatedDevice device) =>
            new RENNEDORVisionScale(new ConnectionInfo("127.0.0.1:" + device.ReadLine(), Json));

        /// <summary>
        /// The two component targets add up to 12.5 + 7.5 = 20, which is the total expected after
        /// weighing.
        /// </summary>
        private static Job NewJob(string id) => new Job
        {
            Id = id,
            Code = "C-" + id,
            Name = "Red",
            User = { new User { Name = "operator" } },
            Recipe =
            {
                new JobRecipe
                {
                    Name = "Red",
                    Components =
                    {
                        new JobComponent { ColorCode = "R1", TargetWeight = 12.5, Tolerance = 0.1 },
                        new JobComponent { ColorCode = "W2", TargetWeight = 7.5, Tolerance = 0.1 },
                    },
                },
            },
        };

        [Fact]
        public void GetScaleStatus_ReadsTheScale()
        {
            using (var device = StartScale("--serial 0035009876"))
            {
                Status status = Connect(device).GetScaleStatus();

                // The serial number given on the simulator's command line comes back in the
                // status.
                Assert.Equal("0035009876", status.ScaleSerial);
                Assert.Equal("RENNEDOR.Vision", status.ScaleModel);
                Assert.Equal("2.0", status.SwVersion);
                Assert.Equal(0, status.Queued);
            }
        }

        [Fact]
        public void SendJob_QueuesTheJob_AndGetAllJobsListsIt()
        {
            using (var device = StartScale(""))
            {
                var scale = Connect(device);

                Assert.True(scale.SendJob(NewJob("J1")));
                Assert.True(scale.SendJob(NewJob("J2")));
                // A second job with an existing id is refused; the queue keeps J1 and J2 in order,
                // and the first one queued is current.
                Assert.False(scale.SendJob(NewJob("J1")));

                Assert.Equal(new[] { "J1", "J2" }, scale.GetAllJobs().JobList.Select(j => j.Id));
                Assert.Equal("J1", scale.GetCurrentJob());
                Assert.Equal(2, scale.GetScaleStatus().Queued);
            }
        }

        /// <summary>
        /// The driver must read both result shapes into the same Result.
        /// </summary>
        [Theory]
        [InlineData("v15")]
        [InlineData("list")]
        public void GetJobResult_ReadsBothResultShapes(string shape)
        {
            using (var device = StartScale("--serial 0035000001 --results " + shape))
            {
                var scale = Connect(device);
                scale.SendJob(NewJob("J1"));
                // After weigh, J1 has a result with a total of 20 and has left the job list.
                Assert.Equal("ok", device.Send("weigh"));

                Result result = scale.GetJobResult("J1");

                Assert.Equal(20.0, result.Total, 3);
                Assert.Equal("0035000001", result.ScaleSerial);
                Assert.Equal(new[] { "R1", "W2" }, result.Components.Select(c => c.ColorCode));
                // An unknown id yields null rather than an exception.
                Assert.Null(scale.GetJobResult("other"));
                Assert.Empty(scale.GetAllJobs().JobList);
            }
        }

        [Fact]
        public void DeleteJob_AndDeleteResults_RemoveThemFromTheScale()
        {
            using (var device = StartScale(""))
            {
                var scale = Connect(device);
                // Four jobs are queued and three are weighed, so J1–J3 have results and only J4 is
                // still queued.
                foreach (var id in new[] { "J1", "J2", "J3", "J4" })
                {
                    scale.SendJob(NewJob(id));
                }
                device.Send("weigh");
                device.Send("weigh");
                device.Send("weigh");

                Assert.True(scale.DeleteJob("J4"));
                // Deleting a job that is already gone returns false.
                Assert.False(scale.DeleteJob("J4"));
                Assert.True(scale.DeleteJobResult("J1"));
                Assert.True(scale.DeleteJobResults(new List<string> { "J2", "J3" }));

                Assert.Empty(scale.GetAllJobs().JobList);
                Assert.Empty(scale.GetAllJobResults().Results);
                // A whitespace-only id throws instead of reaching the scale.
                Assert.Throws<ArgumentException>(() => scale.DeleteJob(" "));
            }
        }

        [Fact]
        public void ScaleInAnotherProtocol_TakesTheBadRequestPath()
        {
            using (var device = StartScale("--protocol xml"))
            {
                var scale = Connect(device);

                // A scale replying in another protocol gives null and false rather than an
                // exception.
                Assert.Null(scale.GetScaleStatus());
                Assert.False(scale.SendJob(NewJob("J1")));
            }
        }

        /// <summary>
        /// Port 0, an octet with a leading zero, and an address with three parts are each rejected
        /// by the constructor.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1:0")]
        [InlineData("127.0.0.01:80")]
        [InlineData("127.0.0:80")]
        public void Constructor_RejectsAnInvalidAddress(string address)
        {
            Assert.Throws<ArgumentException>(() => new RENNEDORVisionScale(new ConnectionInfo(address, Json)));
        }
    }
}
