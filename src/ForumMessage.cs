using System;

/// <summary>
/// One post on the clan forum: a player's message, a shared rumor or a notice of a member event
/// (join, leave, kick, promote, demote, level up). Sorting orders by message ID, the server's
/// order of posting, so the oldest comes first.
/// </summary>
public class ForumMessage : IComparable<ForumMessage>
{
	public long messageId;
	public ForumMessageType type;
	/// <summary>
	/// The text; for a rumor the building number, for a member event the member's name.
	/// </summary>
	public string message;
	public string playerId;
	public string playerName;
	public ClanRole role;
	public bool max_prestiged;
	public DateTime timeStamp;

	public ForumMessage()
	{
		message = string.Empty;
		role = ClanRole.Member;
		timeStamp = DateTime.MinValue;
	}

	public int CompareTo(ForumMessage other)
	{
		if (other == null)
		{
			return 1;
		}
		return messageId.CompareTo(other.messageId);
	}
}
