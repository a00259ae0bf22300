/*
 * Implements IQCalFlags with two settable dates, both DateTime.MinValue until assigned.
 */
#pragma warning disable 1591    // Missing XML comments warning
using System;
using AN.Drivers.LORVENEX.Interfaces;

namespace AN.Drivers.LORVENEX.Info
{
    public class BYKmacQcalFlags : IQCalFlags
    {
        public DateTime CameraApprovalDate { get; set; }

        public DateTime SpectroApprovalDate { get; set; }
    }
}
