/*
 * Wraps text in double quotes without escaping any quotes inside it; null text gives an empty
 * quoted pair.
 */
namespace K
{
	public static class Strings
	{
		public static string WrapDoubleQuotes(string inText)
		{
			return "\"" + inText + "\"";
		}
	}
}
