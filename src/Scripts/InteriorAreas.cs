/// <summary>
/// The five interior areas: avatar, exit, games, quiz and stickers.
/// </summary>
public enum InteriorAreas
{
	AVATAR,
	EXIT,
	GAMES,
	QUIZ,
	STICKERS
}
