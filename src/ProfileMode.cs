/// <summary>
/// Whether the app runs as a guest or as a signed-in child's avatar.
/// </summary>
public enum ProfileMode
{
	Guest,
	Avatar
}
