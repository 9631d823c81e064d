/// <summary>
/// How comments are written in the converted code.
/// </summary>
public static class CommentSettings
{
	/// <summary>
	/// While set, the line comments of the converted code are written as block comments.
	/// </summary>
	public static bool ForceBlockComments { get; set; }

	internal static string ApplyTo(string code)
	{
		if (!ForceBlockComments)
			return code;
		string[] lines = code.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			int index = line.TrimStart().StartsWith(CommentHelper.LineComment) ? line.IndexOf(CommentHelper.LineComment) : CommentHelper.IndexOfComment(line);
			if (index > -1)
				lines[i] = line.Substring(0, index) + "/*" + line.Substring(index + CommentHelper.LineComment.Length) + " */" + (lines[i].EndsWith('\r') ? "\r" : "");
		}
		return string.Join('\n', lines);
	}
}
