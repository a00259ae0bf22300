/*
 * Measurement modes sent as m_type in measure requests, valued 0 to 9 by position.
 */
namespace AN.Drivers.Variable.Enums
{
    internal enum MeasurementType
    {
       Regular, 
       Worklist,
       Strict,
       NoCamera,
       UnRotated,
       Rotated,
       FieldWhiteTile,
       FieldGreenTile,
       FieldTextureTile,
       FieldBlackTile
    }
}
