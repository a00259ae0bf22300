// Stand-in for the Fractal instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see Instruments/AM3Device). This file: an instrument that keeps a worklist.
using System;

namespace SELROTEC.DDC.Fractal.Interfaces
{
    public interface ICanTransferWorkList
    {
        /// <summary>
        /// Raised when the user at the instrument has measured and wants the host to synchronize.
        /// </summary>
        event EventHandler SynchronizeRequested;

        IWorkList GetWorkList();

        void SetWorkList(IWorkList workList);
    }
}
