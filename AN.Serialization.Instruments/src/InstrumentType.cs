/*
 * Every member carries an explicit number and a Display name from
 * System.ComponentModel.DataAnnotations, so adding or reordering members leaves existing numbers
 * unchanged. Named instruments run from 800000000 to 800000030, and GenericPaint starts the
 * 900000000 block. Display names are separate labels and often differ from the member name, e.g.
 * BykMac is shown as "AM6i".
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace AN.Serialization.Instruments
{
    /// <summary>
    /// Enum representing values used in the "Type" Json property
    /// that _should_ usually correspond to the actual instrument used
    /// in the measurement.
    /// </summary>
    public enum InstrumentType
    {
        /// <summary>
        /// Any is zero, the default for an unset value, and is shown as "Generic".
        /// </summary>
        [Display(Name = "Generic")]
        Any = 0,

        /* X-Rite/GretagMacbeth */
        [Display(Name = "Macbeth")]
        Macbeth = 800000000,
        [Display(Name = "AM6i")]
        BykMac = 800000001,
        [Display(Name = "BYK-mac i")]
        BykMacI = 800000004,
        [Display(Name = "MicroGlossManualEntry")]
        MicroGlossManualEntry = 800000005,

        /* The Selvera spectrophotometers */
        [Display(Name = "SF600 / DC600")]
        DC600 = 800000006,
        [Display(Name = "800")]
        DC800 = 800000007,

        /* HunterLab */
        [Display(Name = "LabScan XE")]
        LabScanXE = 800000008,

        /* XRite */
        [Display(Name = "Teleflash 445")]
        Teleflash445 = 800000009,

        /* TCS */
        [Display(Name = "MUSE")]
        Muse = 800000010,

        /* BYK */
        [Display(Name = "AMV")]
        AMVision = 800000011,
        [Display(Name = "AM3")]
        AM3 = 800000012,

        [Display(Name = "Rhopoint IQ")]
        RhopointIQ = 800000013,

        [Display(Name = "TRI-gloss")]
        MicroTriGloss = 800000014,

        [Display(Name = "s2g45c0")]
        Spectro2Guide45 = 800000015,
        [Display(Name = "s2gd8")]
        Spectro2GuideD8 = 800000016,
        /// <summary>
        /// The Spectro2ProfilerMeasurement constructor passes this as its instrument type.
        /// </summary>
        [Display(Name = "s2p45c0")]
        Spectro2Profiler = 800000017,

        [Display(Name = "NixPro2")]
        NixPro2 = 800000018,

        [Display(Name = "500")]
        DC500 = 800000019,
        [Display(Name = "AMX")]
        AMX = 800000020,
        [Display(Name = "Spectro 1")]
        Spectro1 = 800000021,
        [Display(Name = "RMS-D-77/79G")]
        RMSD77_79G = 800000022,
        [Display(Name = "1000")]
        DC1000 = 800000023,
        [Display(Name = "ERX145")]
        ERX145 = 800000024,
        [Display(Name = "Ci7800")]
        Ci7800 = 800000025,
        [Display(Name = "Lambda950")]
        Lambda950 = 800000026,
        /// <summary>
        /// The member name and Display name differ here ("AutomatchicVision2" versus "AMV2"), so
        /// text built from one does not match the other.
        /// </summary>
        [Display(Name = "AMV2")]
        AutomatchicVision2 = 800000027,
        [Display(Name = "800Wet")]
        DC800Wet = 800000028,
        [Display(Name = "DF110")]
        DF110 = 800000029,
        /// <summary>
        /// This ends the 800000000 range; GenericPaint below is the only member in the custom
        /// range.
        /// </summary>
        [Display(Name = "Color2View")]
        Color2View = 800000030,

        /* Custom/decorative instruments 900000000-900999999 */

        [Display(Name = "GenericPaint")]
        GenericPaint = 900000000
    }
}
