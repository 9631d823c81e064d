/*
 * Holds one message raised during conversion: its text, its kind and a flag. CommentHeader builds
 * the text written into the output, prefixing the text with the configured label for its kind.
 */
using MessageType = LorriVik.ConversionCommentKind;

public sealed class ConvertComment
{
public string _text {get;}
public MessageType Type {get;}
public bool Message {get;}

public ConvertComment(string text, MessageType type, bool message)
{
	this._text = text;
	this.Type = type;
	this.Message = message;
}

public override string ToString()
{
	return _text + " (" + Type.ToString() + ")";
}

public string CommentHeader
{
	get
	{
		// Only Note, Warning and Task get a header; any other kind gives an empty string, so no
		// header is written for it.
		switch (Type)
		{
			case MessageType.Note:
				return Options.ConverterOptions.NoteMessage + _text;
			case MessageType.Warning:
				return Options.ConverterOptions.WarningMessage + _text;
			case MessageType.Task:
				return Options.ConverterOptions.TaskMessage + _text;
			default:
				return "";
		}
	}
}
}
