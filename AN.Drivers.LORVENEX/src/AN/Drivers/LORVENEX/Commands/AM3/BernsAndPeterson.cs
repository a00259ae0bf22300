/*
 * Rewrites AM3 reflectance readings for the three geometries Geo25, Geo45 and Geo110 into BYK-mac
 * compatible values, using a fixed table of per-wavelength coefficients. CorrectToBYKmac hands
 * each geometry's array to Correct, which walks it index by index. At each index, FactorsFor turns
 * the reading there and its neighbours into five terms: a constant, the value, (1 - r) * r, and
 * five-point estimates of the first and second derivative. These terms are then weighted by the
 * table row at the same index. The table is built once in the static constructor and only read
 * afterwards, and calls to CorrectToBYKmac are serialized on a shared lock. Each input array is
 * expected to hold 31 values, one per table row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AN.Drivers.LORVENEX.Enums;

namespace AN.Drivers.LORVENEX.Commands.AM3
{
    /// <summary>
    /// Implementation of the Berns system
    /// with values calculated by Peterson
    /// This correction need to be applied
    /// for AM3 to make the readings compatible
    /// with BYK-map reflecography software
    /// </summary>
    internal static class BernsAndPeterson
    {
        /// <summary>
        /// Shared lock object, used while the table is built and held for every CorrectToBYKmac
        /// call.
        /// </summary>
        private static readonly object Lock;
        /// <summary>
        /// Coefficient table keyed by geometry; each entry is an array of 31 rows ordered from 400
        /// to 700 in steps of 10.
        /// </summary>
        private static readonly BnPAM3 BnPam3;
        /// <summary>
        /// Runs once before the class is first used; Lock has to be assigned before the lock
        /// statement below can use it, which fixes the order of these two steps.
        /// </summary>
        static BernsAndPeterson()
        {
            Lock = new object();
            lock (Lock)
            {
                BnPam3 = new BnPAM3();
            }
        }

        /// <summary>
        /// Converts the measurements to BYK-mac compatible readings
        /// </summary>
        /// <param name="measurement">measurement values</param>
        /// <returns>same readings applied by the Berns formula</returns>
        public static Dictionary<GeometryCode, double[]> CorrectToBYKmac(Dictionary<GeometryCode, double[]> measurement)
        {
            // Concurrent callers run one at a time while the lock is held; nothing in this class
            // changes the table after construction.
            lock (Lock)
            {
                // Each geometry is read through the indexer, so a dictionary without Geo25, Geo45
                // or Geo110 throws KeyNotFoundException before any result is returned. A null
                // array under a present key reaches Correct and throws ArgumentNullException
                // there.
                var geo25 = Correct(measurement[GeometryCode.Geo25], BnPam3[GeometryCode.Geo25]);
                var geo45 = Correct(measurement[GeometryCode.Geo45], BnPam3[GeometryCode.Geo45]);
                var geo110 = Correct(measurement[GeometryCode.Geo110], BnPam3[GeometryCode.Geo110]);

                // The result is a new dictionary with exactly these three keys, so any other
                // geometries in the input are dropped; the input arrays themselves are only read.
                return new Dictionary<GeometryCode, double[]> { { GeometryCode.Geo25, geo25 }, { GeometryCode.Geo45, geo45 }, { GeometryCode.Geo110, geo110 } };
            }
        }

        /// <summary>
        /// Corrects one geometry's spectrum: each output value is the sum of the five factors from
        /// FactorsFor times the five coefficients of the table row at the same index.
        /// </summary>
        private static double[] Correct(double[] reflection, BnpValues[] bnp)
        {
            // A failure for any one geometry aborts the whole CorrectToBYKmac call, because its
            // result dictionary is only built after all three corrections have finished.
            if (reflection == null) throw new ArgumentNullException("reflection");
            if (bnp == null) throw new ArgumentNullException("bnp");

            // Results go into a new array, so when the derivative terms for later indices are
            // computed they still read the original, uncorrected neighbours.
            var result = new double[reflection.Length];
            for (int i = 0; i < reflection.Length; i++)
            {
                double b0, b1, b2, b3, b4;
                // A TRange with a fixed count of 31 is passed in, so the formulas for the last two
                // indices read positions 26 to 30 whatever the length of the array.
                FactorsFor(reflection, new TRange(), i, out b0, out b1, out b2, out b3, out b4);
                // The row is chosen by position, so reflection[0] pairs with the 400 row and
                // reflection[30] with the 700 row; an array longer than 31 fails here with
                // IndexOutOfRangeException.
                var values = bnp[i];
                // Example: a flat spectrum with every value 0.5 gives the factors 1, 0.5, 0.25, 0
                // and 0. With the Geo25 row for 400, the result is 0.000141 + 0.5 * 0.964079 +
                // 0.25 * 0.003552, about 0.4831.
                result[i] = b0 * values.B0 + b1 * values.B1 + b2 * values.B2 + b3 * values.B3 + b4 * values.B4;
            }
            return result;
        }

        /// <summary>
        /// Computes the five basis terms for the sample at index wave. The derivative terms are
        /// five-point weighted sums divided by 84. Indices 0 and 1 and the last two indices use
        /// one-sided weights over the first or last five samples; every other index uses centred
        /// weights over wave - 2 to wave + 2. In each set the weights add up to zero, so a flat
        /// spectrum gives fB3 = fB4 = 0. Both terms are measured per sample step, not per unit of
        /// wavelength.
        /// </summary>
        private static void FactorsFor(double[] source, TRange range, int wave, out double fB0, out double fB1, out double fB2, out double fB3, out double fB4)
        {
            // r is the raw reading at this index. fB2 = (1 - r) * r is largest, 0.25, at r = 0.5
            // and is 0 at r = 0 or r = 1.
            var r = source[wave];

            // fB0 = 1 makes B0 a constant offset, and fB1 = r makes B1 a scale on the reading
            // itself.
            fB0 = 1;
            fB1 = r;
            fB2 = (1 - r) * r;

            // First-derivative estimate. Indices 0 and 1 are tested first, then Count - 2 and
            // Count - 1 (29 and 30); with Count fixed at 31 these cases never overlap. The centred
            // weights equal (1, -8, 0, 8, -1) / 12. Example: readings 0.40, 0.41, 0.42, 0.43 and
            // 0.44 around wave give (2.8 - 22.96 + 24.08 - 3.08) / 84 = 0.01, the rise per step.
            // For index 0, readings 0, 1, 2, 3, 4 give 84 / 84 = 1.
            if (wave == 0) //first
                fB3 = ((-125 * source[0]) + (136 * source[1]) + (48 * source[2]) - (88 * source[3]) + (29 * source[4])) / 84;
            else if (wave == 1) //second
                fB3 = ((-38 * source[0]) - (2 * source[1]) + (24 * source[2]) + (26 * source[3]) - (10 * source[4])) / 84;
            else if (wave == range.Count - 2) //second to last
                fB3 = ((10 * source[range.Count - 5]) - (26 * source[range.Count - 4]) - (24 * source[range.Count - 3]) + (2 * source[range.Count - 2]) + (38 * source[range.Count - 1])) / 84;
            else if (wave == range.Count - 1) //last
                fB3 = ((-29 * source[range.Count - 5]) + (88 * source[range.Count - 4]) - (48 * source[range.Count - 3]) - (136 * source[range.Count - 2]) + (125 * source[range.Count - 1])) / 84;
            else //middle stuff
                fB3 = ((7 * source[wave - 2]) - (56 * source[wave - 1]) + (56 * source[wave + 1]) - (7 * source[wave + 2])) / 84;

            // Second-derivative estimate with the same handling of the ends. The centred weights
            // 24, -12, -24, -12, 24 over 84 reduce to (2, -1, -2, -1, 2) / 7. Example: readings 0,
            // 1, 4, 9, 16 give (-12 - 96 - 108 + 384) / 84 = 2, and the formula for index 0 gives
            // 168 / 84 = 2 on the same data.
            if (wave == 0) //first
                fB4 = ((108 * source[0]) - (180 * source[1]) - (24 * source[2]) + (156 * source[3]) - (60 * source[4])) / 84;
            else if (wave == 1) //second
                fB4 = ((66 * source[0]) - (96 * source[1]) - (24 * source[2]) + (72 * source[3]) - (18 * source[4])) / 84;
            else if (wave == range.Count - 2) //second to last
                fB4 = ((-18 * source[range.Count - 5]) + (72 * source[range.Count - 4]) - (24 * source[range.Count - 3]) - (96 * source[range.Count - 2]) + (66 * source[range.Count - 1])) / 84;
            else if (wave == range.Count - 1) //last
                fB4 = ((-60 * source[range.Count - 5]) + (156 * source[range.Count - 4]) - (24 * source[range.Count - 3]) - (180 * source[range.Count - 2]) + (108 * source[range.Count - 1])) / 84;
            else //middle stuff
                fB4 = ((24 * source[wave - 2]) - (12 * source[wave - 1]) - (24 * source[wave]) - (12 * source[wave + 1]) + (24 * source[wave + 2])) / 84;
        }

        /// <summary>
        /// Supplies the fixed sample count 31 that FactorsFor uses to find the last two indices and
        /// the last five-sample window; it never looks at the data.
        /// </summary>
        class TRange
        {
            public const int count = 31;
            public int Count
            {
                get { return count; }
            }
        }

        /// <summary>
        /// One coefficient row: B0 to B4 weight the factors fB0 to fB4 from FactorsFor, and Wave
        /// holds the row label, 400 to 700 in steps of 10. All values are set only by the
        /// constructor.
        /// </summary>
        class BnpValues
        {
            public BnpValues(int wave, double b0, double b1, double b2, double b3, double b4)
            {
                Wave = wave;
                B0 = b0;
                B1 = b1;
                B2 = b2;
                B3 = b3;
                B4 = b4;
            }

            public int Wave { get; private set; }
            public double B0 { get; private set; }
            public double B1 { get; private set; }
            public double B2 { get; private set; }
            public double B3 { get; private set; }
            public double B4 { get; private set; }
        }

        /// <summary>
        /// The AM3 coefficient table, keyed by geometry; its contents are complete once the
        /// constructor has finished and are only read afterwards.
        /// </summary>
        class BnPAM3 : Dictionary<GeometryCode, BnpValues[]>
        {
            public BnPAM3()
                : base()
            {
                // The rows must stay in ascending order from 400 to 700 with no gaps, because
                // Correct pairs them with readings by position; each list holds 31 rows.
                var list25 = new List<BnpValues>();
                list25.Add(new BnpValues(400, +0.000140731008788371, +0.964078543181387, +0.00355167769629148, -0.0537551177759183, -0.121085873322662));
                list25.Add(new BnpValues(410, -0.0000105831730036124, +0.964401546721696, -0.000191801031438142, +0.305730718147805, +0.131397293280356));
                list25.Add(new BnpValues(420, +0.000938276459670647, +1.01480222699174, +0.00479460729027728, -0.174046956164566, -0.159325701682195));
                list25.Add(new BnpValues(430, +0.0000630158806799153, +1.09669614066527, -0.000352472090572672, +0.0517619790203002, -0.400782885520228));
                list25.Add(new BnpValues(440, -0.000377257533781815, +1.05915278247989, +0.0120426678692415, +0.00467113950375339, -0.29877371797994));
                list25.Add(new BnpValues(450, -0.000419155691056353, +1.03156264962912, +0.00904699149979554, -0.0424023806171461, -0.208738549029066));
                list25.Add(new BnpValues(460, +0.000286886364454143, +0.873630237126702, +0.00363761627164898, -0.0710621723578239, +0.331306895710719));
                list25.Add(new BnpValues(470, -0.00000319703088611278, +0.958789124467161, +0.00837161397585794, -0.0522763209317494, +0.102793128130306));
                list25.Add(new BnpValues(480, -0.0000340575776198692, +0.859004493563753, +0.00897134795502146, +0.131660927087536, +0.362764425013631));
                list25.Add(new BnpValues(490, -0.00119701246177771, +0.944083862566407, +0.0186585104014674, -0.0151580883533246, +0.121758394838659));
                list25.Add(new BnpValues(500, -0.000475195532755923, +0.844727915343171, +0.0161644308033475, -0.0516890263929171, +0.442953449292505));
                list25.Add(new BnpValues(510, -0.00139518676180988, +0.842693466755383, +0.0196564104749444, -0.104835125503302, +0.413387481420177));
                list25.Add(new BnpValues(520, -0.000337267445972627, +0.913326013866176, +0.0160567417670209, -0.0688504673131736, +0.168502083288155));
                list25.Add(new BnpValues(530, -0.000256799960368263, +0.945794750928896, +0.0186662993298409, +0.0201502130127055, +0.0900603572598972));
                list25.Add(new BnpValues(540, +0.000253257119856314, +0.993761036809444, +0.0116962426827921, +0.0031990557777487, -0.0337125856314728));
                list25.Add(new BnpValues(550, +0.00109639189952943, +1.01614367547739, +0.00985590256746235, -0.0214916141789602, -0.101703102556677));
                list25.Add(new BnpValues(560, +0.000151604425349774, +0.97357453385081, +0.00279625952526817, -0.00151749237871699, +0.0743983974019143));
                list25.Add(new BnpValues(570, -0.000289333776170214, +0.93428006032593, +0.00422774035414047, -0.0730700867127357, +0.177219226012432));
                list25.Add(new BnpValues(580, -0.000190150804325599, +0.974920824001864, +0.00827097132024839, +0.0462398405120124, +0.0593531073183725));
                list25.Add(new BnpValues(590, +0.000534452085931923, +1.0052837116431, +0.00134991916478383, +0.0490296861010721, -0.0141985912716226));
                list25.Add(new BnpValues(600, -0.000480616985009563, +0.905227814019264, -0.00489170039074817, -0.0948735110808144, +0.365882077758396));
                list25.Add(new BnpValues(610, -0.00100849141210123, +0.960465687374081, +0.00904837845462767, -0.0621634304360151, +0.0832446148943605));
                list25.Add(new BnpValues(620, -0.00187483587909737, +0.887652267915914, +0.0191610687478948, +0.0690401413610724, +0.295627980237492));
                list25.Add(new BnpValues(630, -0.000597249635668652, +0.853178599986773, +0.0138838078073903, +0.0851370161598689, +0.446366376188174));
                list25.Add(new BnpValues(640, +0.000373747223568737, +1.06576483140914, +0.00556162264265945, -0.0412959187428844, -0.243831391993582));
                list25.Add(new BnpValues(650, +0.000204633701173713, +1.04958414989668, +0.0112809861387719, -0.192594133010844, -0.205842892607336));
                list25.Add(new BnpValues(660, -0.00138423512600242, +0.877238850231185, +0.0362067554049716, -0.354766504094589, +0.32316203361673));
                list25.Add(new BnpValues(670, -0.000749035834889669, +0.620720530614923, +0.019032312036417, -0.182582924851718, +1.25845854034525));
                list25.Add(new BnpValues(680, -0.00192643182955741, +0.814132970377066, +0.0311851966144337, -0.211469214897673, +0.533164297854682));
                list25.Add(new BnpValues(690, -0.000959422120757177, +0.972007182734566, +0.0212946894069218, -0.139351494323821, +0.811431609160048));
                list25.Add(new BnpValues(700, -0.0011457562607591, +0.968068748977834, +0.0245276201692932, -0.149885813031734, +0.478193390612792));
                // Same layout as list25: 31 rows from 400 to 700, used for Geo45.
                var list45 = new List<BnpValues>();
                list45.Add(new BnpValues(400, -0.000275336488794135, +0.955908695449443, +0.022486032946405, -0.180445297209324, -0.368726036392005));
                list45.Add(new BnpValues(410, -0.000135689460032801, +0.958447717485639, +0.0252645110783258, -0.149398476383984, -0.19450717708212));
                list45.Add(new BnpValues(420, -0.000243548974473217, +1.0769188433776, -0.00285105595033279, +0.2533249013026, -0.38613672853348));
                list45.Add(new BnpValues(430, +0.000318447718278273, +1.04924724003957, -0.0618998242105547, +0.0322864458742703, -0.0632720673658219));
                list45.Add(new BnpValues(440, +0.000139302898447214, +1.10910224589692, -0.0564854987131323, +0.0499497021137978, -0.303704892210863));
                list45.Add(new BnpValues(450, -0.00012779916575146, +0.974064345201553, -0.0531621874638177, -0.0455215319954129, +0.136522729272836));
                list45.Add(new BnpValues(460, -0.000110625226962455, +0.914510828223908, -0.0469035421537264, +0.108698117186556, +0.345844728912865));
                list45.Add(new BnpValues(470, -0.0000124904235964817, +1.01554294932541, -0.0490814193324358, +0.0104600709061242, +0.0114095633419702));
                list45.Add(new BnpValues(480, -0.0000182471454601429, +1.02236843907655, -0.0586211490742814, +0.207735806558779, +0.0308599200490351));
                list45.Add(new BnpValues(490, +0.000149848138409613, +1.08827641599588, -0.0648246206726612, +0.0257299626799464, -0.213591672036983));
                list45.Add(new BnpValues(500, +0.00000683142255685476, +0.924509279545795, -0.0614537057079535, -0.0461049255921207, +0.333687995508145));
                list45.Add(new BnpValues(510, +0.0000577367528120295, +0.938072528508029, -0.0602144356673807, -0.0165490386189591, +0.264846032315811));
                list45.Add(new BnpValues(520, +0.0000276482789094800, +0.982257548600054, -0.0643842289831432, -0.0424198298184113, +0.148250908643437));
                list45.Add(new BnpValues(530, -0.000258905211931719, +1.03634789140656, -0.045582025731671, -0.100490577758489, -0.0612032871553276));
                list45.Add(new BnpValues(540, +0.000245620108468641, +1.04635686453047, -0.0464702039321537, -0.0363913377256902, -0.0856380102470558));
                list45.Add(new BnpValues(550, +0.000434011991117502, +1.12822044277793, -0.043971373673677, -0.0381622710542126, -0.385722344581472));
                list45.Add(new BnpValues(560, -0.000631367553751811, +1.02345444162407, -0.0495689164420253, -0.0894652379351374, -0.0140693559165633));
                list45.Add(new BnpValues(570, -0.000305618394871159, +0.956198181468854, -0.0375028463220229, -0.0633297582941953, +0.21943042680324));
                list45.Add(new BnpValues(580, -0.000616652363746707, +0.933914394933571, -0.0566235934903489, -0.0676585826074873, +0.326058513768945));
                list45.Add(new BnpValues(590, -0.000101408868422501, +1.01016546044049, -0.0402568062290058, +0.010718539724322, +0.031091186510366));
                list45.Add(new BnpValues(600, -0.000598741858790367, +0.909993681483999, -0.0263483997828748, -0.103055547346852, +0.369300920466302));
                list45.Add(new BnpValues(610, -0.00014316407567034, +1.04903418062913, -0.0512963070933995, -0.283702501116248, -0.103058398297637));
                list45.Add(new BnpValues(620, -0.000328166399186398, +0.954394048739525, -0.0792581919209125, +0.0818958473602196, +0.269423097697146));
                list45.Add(new BnpValues(630, -0.000178122204647001, +0.913793861070045, -0.0604445386370721, +0.0445830011992914, +0.389103354282949));
                list45.Add(new BnpValues(640, -0.0000605979375170143, +1.03049625578063, -0.0423609414871593, -0.0136499671748918, -0.0373122190059531));
                list45.Add(new BnpValues(650, -0.000174273848923967, +1.0025273197605, -0.0482442583758726, -0.0332353676218843, +0.0588317397743192));
                list45.Add(new BnpValues(660, -0.000165065700761772, +0.866447996564762, -0.0598265239098309, -0.145650034175639, +0.544021603773402));
                list45.Add(new BnpValues(670, -0.000176891671303911, +0.854346809343081, -0.0653874194072453, -0.0409675660004312, +0.593682757516284));
                list45.Add(new BnpValues(680, -0.000189218603392802, +0.873423852926025, -0.073797683495116, -0.0418517532689442, +0.535364553018242));
                list45.Add(new BnpValues(690, -0.000088427822238106, +1.02709613273707, -0.0735069037169688, -0.0375170332759293, +0.700634590192142));
                list45.Add(new BnpValues(700, +0.0000156119779637708, +1.02443760366803, -0.0723365156586785, -0.0879855209569629, +0.442239742687426));
                // Same layout again, 31 rows from 400 to 700, used for Geo110.
                var list110 = new List<BnpValues>();
                list110.Add(new BnpValues(400, -0.0000306459242843456, +1.00613107743021, +0.0158160579104925, +0.0297052978729795, +0.0699782067238388));
                list110.Add(new BnpValues(410, -0.000235601035857390, +1.1088013005728, -0.0795129022486172, +0.142065261261499, +0.399032196329882));
                list110.Add(new BnpValues(420, -0.000229107240547821, +0.947353748044982, -0.0305481351825093, -0.266781572002181, +0.418412947171029));
                list110.Add(new BnpValues(430, -0.0000661907311314288, +1.06408694074792, +0.0111116193359816, +0.000483704064382291, -0.24191541054653));
                list110.Add(new BnpValues(440, +0.0000100182714632755, +1.03934051218567, +0.00522963049191893, -0.0252478381465358, -0.122049736575936));
                list110.Add(new BnpValues(450, +0.00000861153080223351, +0.985381752323255, +0.00560487545978362, -0.0982868001559947, +0.0697550385183617));
                list110.Add(new BnpValues(460, -0.0000133613094603995, +0.986709999109543, -0.00780372500958308, -0.0609615353804113, +0.0883300048145413));
                list110.Add(new BnpValues(470, -0.00000222856604906787, +1.01846392199862, -0.00500443978571761, -0.0836552317115396, -0.0165288835281087));
                list110.Add(new BnpValues(480, -0.0000257104934857713, +1.10268232026583, -0.00735832149342858, +0.144645194023133, -0.315621564202351));
                list110.Add(new BnpValues(490, +0.0000632664027108092, +1.10980313874998, -0.00834512741039467, +0.0164485602104924, -0.362626841656307));
                list110.Add(new BnpValues(500, -0.000000092283242431382, +0.957119367623071, -0.00886796157182343, -0.106677797969238, +0.211527106528074));
                list110.Add(new BnpValues(510, +0.0000417635715264000, +0.937206804419781, -0.000332139623508196, -0.108805721437559, +0.266371880546430));
                list110.Add(new BnpValues(520, +0.0000168231256485767, +0.988800348399108, -0.000832798218994286, -0.082177319914249, +0.0886016042979688));
                list110.Add(new BnpValues(530, -0.0000878998424894454, +1.00803547887632, -0.00305840166317725, -0.0840820445438482, +0.0096635113607816));
                list110.Add(new BnpValues(540, -0.0000232639360475954, +1.07324725587023, +0.00652051080895981, -0.032082656001275, -0.212789821351587));
                list110.Add(new BnpValues(550, -0.0000471241717472057, +1.07791186731397, +0.0139407253676272, -0.106869048942945, -0.228958560679932));
                list110.Add(new BnpValues(560, -0.000179740679373625, +1.02382843184511, +0.0010430284578515, -0.0894418331165213, -0.00888902739318458));
                list110.Add(new BnpValues(570, -0.00017021679485088, +1.02974176573511, -0.000449263149959905, -0.034659218872682, -0.081902435781326));
                list110.Add(new BnpValues(580, -0.0000704978657004250, +0.961014489684034, -0.0130750831913197, -0.140701071121196, +0.208462705501473));
                list110.Add(new BnpValues(590, -0.0000700732628109953, +1.00329447040648, +0.00659144882694755, -0.0109898779373006, +0.0216723418339772));
                list110.Add(new BnpValues(600, -0.000242816195275061, +0.882549990703433, -0.00355495066179522, -0.116776978466962, +0.503334640715971));
                list110.Add(new BnpValues(610, +0.0000556310320717966, +1.03795314958925, +0.00613073077909753, -0.399735898394409, -0.128501418518025));
                list110.Add(new BnpValues(620, -0.0000446224689855449, +1.01431863939984, +0.00532622687595592, -0.135723121646927, -0.0132767126046816));
                list110.Add(new BnpValues(630, -0.0000152938234414899, +0.892840887534868, +0.00542238349504853, -0.136777952372175, +0.399748936317113));
                list110.Add(new BnpValues(640, +0.00000961930895927918, +0.941707718058028, +0.00421312758673415, -0.060450686989324, +0.264569159558262));
                list110.Add(new BnpValues(650, -0.0000612654122331148, +0.967447960030480, +0.00616285072996835, -0.0659227394650615, +0.154882421608597));
                list110.Add(new BnpValues(660, -0.000124508366095766, +0.861180649281332, +0.00724757936252970, -0.198286898877897, +0.520542469015464));
                list110.Add(new BnpValues(670, -0.0000575216381131699, +0.653405131128621, +0.00442314708280522, -0.0212515742131584, +1.24326204868140));
                list110.Add(new BnpValues(680, -0.0000526975784119092, +0.983588427669712, +0.00585144825577610, -0.107123906774676, +0.0812049095854156));
                list110.Add(new BnpValues(690, +0.0000817973354928286, +1.00953972355137, +0.00105146891691579, -0.105569572058800, +0.231083375903329));
                list110.Add(new BnpValues(700, +0.000131105017564398, +1.01272913383406, +0.00363627036385612, -0.218042993191747, +0.0565509682509919));
                // Each list serves the geometry it is named after.
                Add(GeometryCode.Geo25, list25.ToArray());
                // Dictionary.Add throws on a repeated key, so each geometry can be registered only
                // once.
                Add(GeometryCode.Geo45, list45.ToArray());
                Add(GeometryCode.Geo110, list110.ToArray());
            }
        }


    }
}
