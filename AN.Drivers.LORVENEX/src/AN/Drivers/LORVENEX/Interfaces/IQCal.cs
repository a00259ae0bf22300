/*
 * Reads the QCal flags, which hold the camera and spectro approval dates, and sets them through a
 * parameterless call that returns a bool.
 */
using System;

namespace AN.Drivers.LORVENEX.Interfaces
{
    public interface IQCal
    {
        IQCalFlags GetQCalFlags();
        bool SetQCalFlags();
    }

    public interface IQCalFlags
    {        
        DateTime CameraApprovalDate { get; }
        DateTime SpectroApprovalDate { get; }
    }
}
