/*
 * Serializable record of texture results: a sparkling grade, intensity and area at each of 15, 45
 * and 75, plus graininess, emission, coarseness and three glint values. ToString writes only the
 * nine sparkling values and graininess as labelled, tab-separated pairs. IntEmission,
 * DiffuseCoarseness, Coarseness and the glints never appear in that text.
 */
using System;

namespace AN.Drivers.LORVENEX.Info
{
    [System.Serializable]
    public class BYKmacOEMTexture
    {
        public double IntEmission { get; set; }
        public double Graininess { get; set; }
        public double SparklingGrade15 { get; set; }
        public double SparklingIntensity15 { get; set; }
        public double SparklingArea15 { get; set; }
        public double SparklingGrade45 { get; set; }
        public double SparklingIntensity45 { get; set; }
        public double SparklingArea45 { get; set; }
        public double SparklingGrade75 { get; set; }
        public double SparklingIntensity75 { get; set; }
        public double SparklingArea75 { get; set; }
        public double DiffuseCoarseness { get; set; }
        public double Coarseness { get; set; }
        public double Glints25 { get; set; }
        public double Glints45 { get; set; }
        public double Glints75 { get; set; }

        public override string ToString()
        {
            // Each angle prints in the order grade, area, intensity, not the declaration order;
            // for example, grade 1, intensity 2 and area 3 at 15 print as sparkling15_G: 1,
            // sparkling15_a: 3, sparkling15_i: 2.
            return string.Format("sparkling15_G: {0}, \t sparkling15_a: {1}, \t sparkling15_i: {2}, \t sparkling45_G: {3},\t sparkling45_a: {4},\t sparkling45_i: {5},\t sparkling75_G: {6},\t sparkling75_a: {7},\t sparkling75_i: {8},\t graininess: {9}", SparklingGrade15, SparklingArea15, SparklingIntensity15, SparklingGrade45, SparklingArea45, SparklingIntensity45, SparklingGrade75, SparklingArea75, SparklingIntensity75, Graininess);
        }
    }
}
