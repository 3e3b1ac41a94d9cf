/// <summary>
/// Three swipe-speed classes, slowest first; Scene gives each item a chance for each class.
/// </summary>
public enum SwypeSpeed
{
    Slow,
    Normal,
    Fast
}
