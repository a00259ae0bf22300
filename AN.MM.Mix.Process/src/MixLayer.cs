/*
 * Holds one layer of a mix: its ordered components, the index of the component being poured, its
 * state, and the total actually poured, expressed in the layer's unit. MixRegistration moves
 * SelectedComponentIndex and State and calls RecalculateActualAmount after pours, so PouredAmount
 * follows the components' Poured values.
 */
using System.Collections.Generic;
using System.Linq;

namespace AN.MM.Mix.Process
{
    public class MixLayer
    {
        public int Number { get; set; }
        public int SelectedComponentIndex { get; set; }
        public MixLayerState State { get; set; }
        public List<MixComponent> Components { get; set; }
        public int UnitOfMeasure { get; set; }
        public bool IsPrimer { get; set; }
        public double DesiredAmount { get; set; }
        public double PouredAmount { get; set; }

        public MixLayer()
        {
            Components = new List<MixComponent>();
        }

        /// <summary>
        /// ElementAt throws ArgumentOutOfRangeException when SelectedComponentIndex is outside
        /// Components, for example on a layer with no components.
        /// </summary>
        public MixComponent GetSelectedMixComponent()
        {
            return Components.ElementAt(SelectedComponentIndex);
        }

        /// <summary>
        /// Sums Poured over every component twice, as mass (Poured read as grams) and as volume
        /// through each Density, then converts to the layer's unit. For example, pours of 500 and
        /// 250 at density 1.25 give 0.75 kg and 0.6 L, so Gram yields 750 and Milliliter yields
        /// 600.
        /// </summary>
        public void RecalculateActualAmount()
        {
            double kilograms = 0;
            double liters = 0;

            foreach (var comp in Components)
            {
                kilograms += comp.Poured / 1000;
                liters += comp.Poured / 1000 / comp.Density;
            }
            switch ((UnitOfMeasure)UnitOfMeasure)
            {
                case AN.MM.Mix.Process.UnitOfMeasure.Ounce:
                    PouredAmount = liters / 0.0295735296;
                    break;
                case AN.MM.Mix.Process.UnitOfMeasure.Kilogram:
                    PouredAmount = kilograms;
                    break;
                case AN.MM.Mix.Process.UnitOfMeasure.Gram:
                    PouredAmount = kilograms * 1000;
                    break;
                case AN.MM.Mix.Process.UnitOfMeasure.Gallon:
                    PouredAmount = liters / 3.78541178;
                    break;
                case AN.MM.Mix.Process.UnitOfMeasure.Pint:
                    PouredAmount = liters / 0.473176473;
                    break;
                case AN.MM.Mix.Process.UnitOfMeasure.Quart:
                    PouredAmount = liters / 0.946352946;
                    break;
                case AN.MM.Mix.Process.UnitOfMeasure.Milliliter:
                    PouredAmount = liters * 1000;
                    break;
                // Any other code, including one with no matching enum member, reports liters.
                default:
                    PouredAmount = liters;
                    break;
            }
        }
    }
}
