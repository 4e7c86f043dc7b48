/*
 * Holds one quiz question read from JSON; the three answers are also gathered in options, in the
 * order answer1, answer2, answer3.
 */
using LitJson;

public class QuestionVO {

	JsonData data;

	public string id;
	public string answer;
	public string answerA;
	public string answerB;
	public string answerC;
	public string body;
	public string title;
	public string imageURL;
	public string[] options = new string[3];

	public QuestionVO( JsonData data )
	{
		this.data = data;
		// Kept as text; QuizFacade.getCorrectAnswer parses it and compares it with the submitted
		// choice.
		answer = (string)data["answer"];
		answerA = (string)data["answer1"];
		answerB = (string)data["answer2"];
		answerC = (string)data["answer3"];
		body = (string)data["body"];
		title = (string)data["title"];
		imageURL = (string)data["imageURL"];
		options = new string[] { answerA, answerB, answerC };
	} // Constructor

} // Class
