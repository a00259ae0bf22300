/*
 * ResultInfo is the object-shaped results reply that GetAllJobResults falls back to.
 * ResultInfoGeneric<T> has the same shape for any element type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RENNEDOR.Vision.Driver.Constants;

namespace RENNEDOR.Vision.Driver.Model
{
    [JsonObject(Title =JsonConstants.Result)]
    public class ResultInfo
    {
        public ResultInfo()
        {
            Results = new List<Result>();
        }

        public IList<Result> Results { get; set; }
    }

    [JsonObject(Title =JsonConstants.Result)]
    public class ResultInfoGeneric<T>
    {
        public ResultInfoGeneric()
        {
            Results = new List<T>();
        }

        public IList<T> Results { get; set; }
    }
}
