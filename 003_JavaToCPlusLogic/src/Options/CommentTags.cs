using System.Collections.Generic;

namespace Options;

/// <summary>
/// The comment tags of ConversionOptions under the names the comment pre-pass reads them by.
/// </summary>
public static class CommentTags
{
	/// <summary>
	/// Code between these tags is dropped.
	/// </summary>
	public static string IgnoreTag => ConversionOptions.DeleteCodeTag;

	/// <summary>
	/// Commented code between these tags is uncommented without conversion.
	/// </summary>
	public static string PassThroughTag => ConversionOptions.UncommentCodeInCommentsWithoutConversionTag;

	/// <summary>
	/// A block comment starting with one of these two tags is turned into line comments, so the
	/// tag handlers, which work on line comments, see it.
	/// </summary>
	public static string LineCommentTag => ConversionOptions.ConvertAndUncommentCodeInCommentsTag;
	public static string AltLineCommentTag => ConversionOptions.CommentCodeTag;

	public static void ProcessTagComment(string line, List<string> lines, int lineIndex, ref int insertIndex, ref bool insideTag) => ConversionOptions.HandleConvertAndUncommentTags(line, lines, lineIndex, ref insertIndex, ref insideTag);
}
