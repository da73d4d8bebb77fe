/// <summary>
/// Kinds of clan forum message. Names are the message_type strings the server sends.
/// </summary>
public enum ForumMessageType {
	Message,
	SystemMessage,
	Rumor,
	Join,
	Leave,
	Kick,
	Promote,
	Demote,
	LevelUp,
}
