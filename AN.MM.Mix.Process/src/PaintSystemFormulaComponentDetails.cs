/*
 * Describes one formula component and defines two separate notions of sameness. Ordering compares
 * only SequenceNumber, while equality and hashing use Code and WeightPercentage. The relational
 * operators go through the static Compare, and == and != go through Equals, so a pair can sort as
 * equal without being equal, or the reverse.
 */
using System;

namespace AN.MM.Mix.Process
{
    public class PaintSystemFormulaComponentDetails : IComparable<PaintSystemFormulaComponentDetails>, IEquatable<PaintSystemFormulaComponentDetails>
	{
		public string PrimerFenbelixCode { get; set; }

		public bool HasChrome { get; set; }
		public double CumulativeValue { get; set; }
		public double AbsoluteValue { get; set; }
		public double Density { get; set; }
		public string PriceGroup { get; set; }
		public double PriceFactor { get; set; }
		public string TonerDescription { get; set; }
		public int TonerNumber { get; set; }
		public double WeightPercentage { get; set; }
		public int SequenceNumber { get; set; }
		public string Code { get; set; }
		public string CodeAlias { get; set; }
		public bool HasChemicalProducts { get; set; }
		public bool HasLead { get; set; }
		public bool IsNonColorComponent { get; set; }

		/// <summary>
		/// A null left operand gives 0 against a null right and 1 otherwise; a non-null left defers
		/// to CompareTo, which ranks any instance above null.
		/// </summary>
		public static int Compare(PaintSystemFormulaComponentDetails left, PaintSystemFormulaComponentDetails right)
		{
			if (left == null)
			{
				return (right == null ? 0 : 1);
			}
			return left.CompareTo(right);
		}

		public static bool operator <(PaintSystemFormulaComponentDetails left, PaintSystemFormulaComponentDetails right)
		{
			return Compare(left, right) < 0;
		}

		public static bool operator >(PaintSystemFormulaComponentDetails left, PaintSystemFormulaComponentDetails right)
		{
			return Compare(left, right) > 0;
		}

		public static bool operator <=(PaintSystemFormulaComponentDetails left, PaintSystemFormulaComponentDetails right)
		{
			return Compare(left, right) <= 0;
		}

		public static bool operator >=(PaintSystemFormulaComponentDetails left, PaintSystemFormulaComponentDetails right)
		{
			return Compare(left, right) >= 0;
		}

		public static bool operator ==(PaintSystemFormulaComponentDetails left, PaintSystemFormulaComponentDetails right)
		{
			// When left is null, the result is simply whether right is also null, so a null
			// operand is never dereferenced.
			return left?.Equals(right) ?? right is null;
		}

		public static bool operator !=(PaintSystemFormulaComponentDetails left, PaintSystemFormulaComponentDetails right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Accepts only null or this type: null ranks below this instance, and any other type
		/// throws ArgumentException.
		/// </summary>
		public int CompareTo(object value)
		{
			if (value == null)
			{
				return 1; 
			}

			var other = value as PaintSystemFormulaComponentDetails;
			if (other == null)
			{
				throw new ArgumentException("obj is not the same type as this instance", "value");
			}

			return CompareTo(other);
		}

		public int CompareTo(PaintSystemFormulaComponentDetails other)
		{
			if (other == null)
			{
				return 1;
			}

			return SequenceNumber.CompareTo(other.SequenceNumber);
		}

		public bool Equals(PaintSystemFormulaComponentDetails other)
		{
			// ReferenceEquals and the is-null pattern bypass the overloaded ==, which itself calls
			// back into this method.
			if (ReferenceEquals(this, other)) return true;
			if (other is null) return false;
			return this.Code == other.Code && this.WeightPercentage == other.WeightPercentage;
		}

		public override bool Equals(object obj)
		{
			var other = obj as PaintSystemFormulaComponentDetails;
			return obj != null && Equals(other);
		}

		/// <summary>
		/// Hashes the same two fields that Equals compares, so equal instances hash alike;
		/// unchecked lets the multiplication wrap instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				return (this.Code.GetHashCode() ^ (397 * this.WeightPercentage.GetHashCode()));
			}
		}
	}
}
