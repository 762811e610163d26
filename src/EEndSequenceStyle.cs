/// <summary>
/// How a level end plays out; pcLevelDefinition stores it by index.
/// </summary>
public enum EEndSequenceStyle
{
	ZoomAndSpin
}
