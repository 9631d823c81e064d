/*
 * Builds one SingleMessage per entry in ConverterCommentMessages.MessagesList, each carrying the
 * flag MessagesSelectedList reports for its key, and exposes them sorted by text.
 */
namespace AvaloniaMVVM.ViewModels;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

public class MessageActivationViewModel : ViewModelBase
{
	public ObservableCollection<SingleMessage> _messages { get; }

	[DynamicDependency(DynamicallyAccessedMemberTypes.All, typeof(SingleMessage))]
	public MessageActivationViewModel() : base()
	{
		List<SingleMessage> list = new List<SingleMessage>();

		foreach (var entry in ConverterCommentMessages.MessagesList)
		{
			list.Add(new SingleMessage(entry.Key, entry.Value.ToString(), ConverterCommentMessages.MessagesSelectedList(entry.Key)));
		}

		// string.CompareTo is culture-sensitive. Sorting before the copy means the observable
		// collection starts out in display order.
		list.Sort((x, y) => x._text.CompareTo(y._text));
		this._messages = new ObservableCollection<SingleMessage>(list);
	}
}

public class SingleMessage
{
	public CommentMessageID _messageEnum { get; }
	public string _text { get; }
	public bool _selected { get; set; }

	public SingleMessage(CommentMessageID messageEnum, string text, bool selected)
	{
		_messageEnum = messageEnum;
		_text = text;
		_selected = selected;
	}
}
