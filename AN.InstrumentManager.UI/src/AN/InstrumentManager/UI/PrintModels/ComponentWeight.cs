namespace AN.InstrumentManager.UI.PrintModels
{
    /// <summary>
    /// One line of weight on a label: a toner or component, or the total.
    /// </summary>
    internal class ComponentWeight
    {
        public string name { get; set; }
        public string description { get; set; }
        public float weight { get; set; }
        public string unit { get; set; }
    }
}
