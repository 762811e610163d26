/// <summary>
/// The two kinds of decor an IDecorDefinition reports: hat or skin.
/// </summary>
public enum EDecorType
{
	Hat,
	Skin
}
