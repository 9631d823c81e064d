using System.Collections.Generic;

using LorriVik;

/// <summary>
/// The messages the converter can write into converted code, one for each issue, for a list the
/// user reads.
/// </summary>
public static class ConverterCommentMessages
{
	private static Dictionary<ConversionIssue, ConvertComment> _messages;

	public static IReadOnlyDictionary<ConversionIssue, ConvertComment> MessagesList
	{
		get
		{
			if (_messages == null)
			{
				var messages = new Dictionary<ConversionIssue, ConvertComment>();
				JavaToCPlusMessages.AddMessages(messages);
				_messages = messages;
			}

			return _messages;
		}
	}

	/// <summary>
	/// Whether the message is written into converted code: every message that is registered for an
	/// issue is written.
	/// </summary>
	public static bool MessagesSelectedList(ConversionIssue issue) => MessagesList.ContainsKey(issue);
}
