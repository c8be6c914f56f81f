/// <summary>
/// The program hides its own strings behind these two lookups; their texts are not in these
/// sources, and they are not decoded here: each lookup gives an empty string.
/// </summary>
internal static class StringDecoder
{
	public static string nz(int id)
	{
		return string.Empty;
	}
}

internal static class Strings
{
    public static string Get(int id)
    {
        return string.Empty;
    }
}
