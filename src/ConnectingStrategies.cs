/// <summary>
/// Type of a design setting that no script reads yet.
/// </summary>
public enum ConnectingStrategies
{
}
