/// <summary>
/// Contract for types that can produce their own JSON text through ToJSON.
/// </summary>
public interface IJSONEncodeable
{
	string ToJSON();
}
