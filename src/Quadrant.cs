/// <summary>
/// The sector of a sensor or target position, in the order of the start ring's indicators.
/// </summary>
public enum Quadrant
{
    None = -1,
    Bottom,
    Right,
    Top,
    Left
}
