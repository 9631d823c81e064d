using System.Net;

namespace JavaToCPlusLogic;

/// <summary>
/// Reading and writing the element text of the options file.
/// </summary>
internal static class OptionsXmlExtensions
{
	/// <summary>
	/// The text of the first &lt;tag&gt; element that starts at or after start and closes at or
	/// before end; "" when there is none.
	/// </summary>
	public static string GetValue(this string xml, string tag, int start, int end)
	{
		string openTag = "<" + tag + ">";
		int valueStart = xml.IndexOf(openTag, start, System.StringComparison.Ordinal);
		if (valueStart == -1 || valueStart > end)
		{
			return "";
		}

		valueStart += openTag.Length;
		int valueEnd = xml.IndexOf("</" + tag + ">", valueStart, System.StringComparison.Ordinal);
		if (valueEnd == -1 || valueEnd > end)
		{
			return "";
		}

		return xml.Substring(valueStart, valueEnd - valueStart);
	}

	public static string TextToHtml(this string text)
	{
		return WebUtility.HtmlEncode(text);
	}

	/// <summary>
	/// Text that is not a whole number, such as a missing element's "", reads as 0.
	/// </summary>
	public static int ToInt(this string text)
	{
		return int.TryParse(text.Trim(), out int value) ? value : 0;
	}
}
