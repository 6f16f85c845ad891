/// <summary>
/// Store channels, in the order of UM's channelID array, which the value indexes.
/// </summary>
public enum Channel
{
    AppStore,
    TapTap,
    GooglePlay,
    Aplus,
    OV,
    Ali
}
