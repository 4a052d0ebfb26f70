/// <summary>
/// Declares one member, GetAsString, by which an implementer gives itself as a string.
/// </summary>
public interface LevelInfo
{
	string GetAsString();
}
