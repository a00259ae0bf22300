/*
 * The driver's operations: sending and deleting jobs, deleting results, and reading status,
 * results and the job list.
 */
using RENNEDOR.Vision.Driver.Model;
using RENNEDOR.Vision.Driver.Model.Action;

namespace RENNEDOR.Vision.Driver
{
    public interface IScale
    {
        bool SendJob(Job job);
        string GetCurrentJob();
        bool DeleteJob(string id);
        bool DeleteJobResult(string id);
        Status GetScaleStatus();
        Result GetJobResult(string id);
        ResultInfo GetAllJobResults();
        Jobs GetAllJobs();
    }
}
