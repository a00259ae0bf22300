// Stand-in for the AMV instrument SDK, which can't be had here: a simulated instrument that
// runs in-process (see SimulatedInstrument). This file: the countries WiFi can be set up for.
using System.ComponentModel;

namespace ColorResearch.Drivers.AutomatchicVision
{
    /// <summary>
    /// Country whose radio rules the instrument's WiFi follows. The member name is the
    /// country's English name without spaces; the description is the name to show.
    /// </summary>
    public enum EnumCountries
    {
        [Description("Argentina")] Argentina,
        [Description("Australia")] Australia,
        [Description("Austria")] Austria,
        [Description("Belgium")] Belgium,
        [Description("Brazil")] Brazil,
        [Description("Bulgaria")] Bulgaria,
        [Description("Canada")] Canada,
        [Description("Chile")] Chile,
        [Description("China")] China,
        [Description("Croatia")] Croatia,
        [Description("Czechia")] Czechia,
        [Description("Denmark")] Denmark,
        [Description("Estonia")] Estonia,
        [Description("Finland")] Finland,
        [Description("France")] France,
        [Description("Germany")] Germany,
        [Description("Greece")] Greece,
        [Description("Hungary")] Hungary,
        [Description("India")] India,
        [Description("Ireland")] Ireland,
        [Description("Italy")] Italy,
        [Description("Japan")] Japan,
        [Description("Latvia")] Latvia,
        [Description("Lithuania")] Lithuania,
        [Description("Luxembourg")] Luxembourg,
        [Description("Mexico")] Mexico,
        [Description("Netherlands")] Netherlands,
        [Description("New Zealand")] NewZealand,
        [Description("Norway")] Norway,
        [Description("Poland")] Poland,
        [Description("Portugal")] Portugal,
        [Description("Romania")] Romania,
        [Description("Slovakia")] Slovakia,
        [Description("Slovenia")] Slovenia,
        [Description("South Africa")] SouthAfrica,
        [Description("South Korea")] SouthKorea,
        [Description("Spain")] Spain,
        [Description("Sweden")] Sweden,
        [Description("Switzerland")] Switzerland,
        [Description("Turkey")] Turkey,
        [Description("United Kingdom")] UnitedKingdom,
        [Description("United States")] UnitedStates
    }
}
