/*
 * The job that SendJob serializes and posts to the scale. None of its properties carry
 * JsonProperty attributes, so each property name becomes the JSON key as written. That includes
 * the user list under "User" and the recipe list under "Recipe". Fields such as Amount,
 * AmountChangeable and RecalcAllowed are strings, so the caller supplies their text form exactly
 * as the scale should receive it.
 */
using System.Collections.Generic;

namespace RENNEDOR.Vision.Driver.Model
{
    public class Job
    {
        #region "Constructors/Destructor"

        /// <summary>
        /// Both lists start empty rather than null, so a job built without users or recipes
        /// serializes them as empty arrays.
        /// </summary>
        public Job()
        {
            User = new List<User>();
            Recipe = new List<JobRecipe>();
        }

        #endregion

        #region "Properties"

        public string Id { get; set; }
        public string Header1 { get; set; }
        public string Header2 { get; set; }
        public string JobID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Variant { get; set; }
        public string Manufacturer { get; set; }
        public string Amount { get; set; }
        public string Color { get; set; }
        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public string Custom4 { get; set; }
        public string Custom5 { get; set; }
        public string Custom6 { get; set; }
        public string Custom7 { get; set; }
        public string Custom8 { get; set; }
        public string Custom9 { get; set; }
        public string Custom10 { get; set; }
        public string Custom11 { get; set; }
        public string Custom12 { get; set; }
        public string Warnings { get; set; }
        public string AmountChangeable { get; set; }
        public string RecalcAllowed { get; set; }
        public string DatabaseEntry { get; set; }
        public string Reply { get; set; }
        public string Reply2 { get; set; }
        public IList<User> User { get; set; }
        /// <summary>
        /// Each recipe serializes its components under "Comp" with short keys C, D, W and T.
        /// </summary>
        public IList<JobRecipe> Recipe { get; set; }

        #endregion
    }
}
