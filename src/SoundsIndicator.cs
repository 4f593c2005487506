/// <summary>
/// An OptionsIndicator subclass that adds no members of its own.
/// </summary>
public class SoundsIndicator : OptionsIndicator {
}
