public static class StringExtensions
{
	/// <summary>
	/// The localized text of this key, formatted with args.
	/// </summary>
	public static string Get(this string key, params object[] args)
	{
		return LocalizationManager.Get(key, args);
	}

	public static float Parse(this string value)
	{
		return MathUtility.Parse(value);
	}
}
