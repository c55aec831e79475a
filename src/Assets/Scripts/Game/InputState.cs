/// <summary>
/// Three values, up, down and drag, for the state of input.
/// </summary>
public enum InputState
{
    up,
    down,
    drag
}
