/*
 * Groups a layer's component details in a SortedSet. The set orders them through CompareTo by
 * SequenceNumber and does not add a detail whose SequenceNumber is already present.
 */
using System.Collections.Generic;

namespace AN.MM.Mix.Process
{
    public class PaintSystemFormulaLayer
	{
		public double MinimalAmount { get; set; }
		public string PriceGroup { get; set; }
		public SortedSet<PaintSystemFormulaComponentDetails> FormulaComponentDetails { get;  }

		public PaintSystemFormulaLayer()
		{
			FormulaComponentDetails = new SortedSet<PaintSystemFormulaComponentDetails>();
		}
	}
}
