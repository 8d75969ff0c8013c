/// <summary>
/// Which part of the player's sword the joypad drags; the ControlsType setting holds the number.
/// </summary>
public enum ControlsType
{
    HandleFollow = 0,
    BladeFollow = 1,
}
