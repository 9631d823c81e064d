using System.Collections.Generic;

using JavaToCPlusLogic;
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
	/// Whether the message is written into converted code: a registered message is, until the user
	/// turns it off (a simple option per message, so it goes into the options file).
	/// </summary>
	public static bool MessagesSelectedList(ConversionIssue issue) => MessagesList.ContainsKey(issue) && DorbevoOptions.GetOption("write_message_" + issue, true);

	public static void SelectMessage(ConversionIssue issue, bool selected) => DorbevoOptions.SetOption("write_message_" + issue, selected);
}
