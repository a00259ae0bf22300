// Stand-in for the Fractal instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see Instruments/AM3Device). This file: an instrument that keeps a worklist.

namespace SELROTEC.DDC.Fractal.Interfaces
{
    public interface ICanTransferWorkList
    {
        IWorkList GetWorkList();

        void SetWorkList(IWorkList workList);
    }
}
