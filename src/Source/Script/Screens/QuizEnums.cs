/// <summary>
/// Names three quiz layouts, four quiz screen message kinds and two results message kinds.
/// </summary>
public enum QuizLayouts
{
	QUESTION,
	ANSWER,
	CLOSED
}

public enum QuizScreenMessageType
{
	PLEASE_WAIT,
	CORRECT_ANSWER,
	INCORRECT_ANSWER,
	COME_BACK_SOON
}

public enum QuizResultsMessageType
{
	WELLDONE,
	UNLUCKY
}
