/*
 * Exercises the daily quiz and the news and partners pages through flow links and GUI lookups.
 * AnswerTheQuiz plays a full five-question round from the Quiz link, picking right or wrong
 * options by comparing button text with the stored answer. Several tests simulate a restart by
 * destroying every object with a Transform and calling Scene.Build, then wait for the intro screen
 * again. Any check after that step therefore reads only state that outlived the scene, such as
 * PlayerPrefs and the fake service's records.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class QuizNewsTests : GameTest
{
	public QuizNewsTests()
	{
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
	}

	/// <summary>
	/// Returns each round's question text in order; a round presses a choice, then QuizOk once to
	/// submit, which must show QuizAnswer, and once more to move on.
	/// </summary>
	static List<string> AnswerTheQuiz(bool right)
	{
		List<string> asked = new List<string>();
		Facades<FlowFacade>.Instance.FollowGlobalLink("Quiz");
		for (int question = 0; question < 5; question++)
		{
			asked.Add(Gui("QuizQuestion").guiText);
			QuestionVO current = QuizFacade.Instance.questions[QuizFacade.Instance.getQuestionNumber()];
			// The stored answer is a 1-based option number held as a string, so an answer of "2"
			// selects options[1].
			string answer = current.options[int.Parse(current.answer) - 1];
			for (int i = 1; i <= 3; i++)
			{
				// Presses the first of the three buttons whose text matches the answer when right
				// is true, or the first that does not match when right is false; if none
				// qualifies, QuizOk is pressed with no choice made.
				if ((Gui("ChoiceButton" + i + "Text").guiText == answer) == right)
				{
					Press("Choice" + i);
					break;
				}
			}
			Press("QuizOk");
			Assert.True(Gui("QuizAnswer").visible);
			Press("QuizOk");
		}
		return asked;
	}

	[Fact]
	public void TheQuizOpensOnTodaysQuestionWithShuffledOptionsAndClosesOnceAnswered()
	{
		Facades<FlowFacade>.Instance.FollowGlobalLink("Quiz");
		QuestionVO current = QuizFacade.Instance.questions[QuizFacade.Instance.getQuestionNumber()];
		Assert.Equal(current.body, Gui("QuizQuestion").guiText);
		string[] shown = { Gui("ChoiceButton1Text").guiText, Gui("ChoiceButton2Text").guiText, Gui("ChoiceButton3Text").guiText };
		// Both sides are sorted before comparing because the buttons show the options in shuffled
		// order.
		Assert.Equal(current.options.OrderBy(o => o), shown.OrderBy(o => o));
		WaitFor(() => Gui("QuizImage").texture != null);
		Press("QuizOk");
		Assert.True(Gui("QuizPopup").visible);
		// Seeds Unity's random generator so the round below plays the same way on every run.
		Random.InitState(4);
		List<string> asked = AnswerTheQuiz(false);
		for (int i = 1; i < 5; i++) Assert.NotEqual(asked[i - 1], asked[i]);
		Assert.Equal("QuizResults", Location);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Quiz");
		Assert.Equal("QuizClosed", Location);
		Assert.StartsWith("You have answered today's quiz.", Gui("Body").guiText);
	}

	[Fact]
	public void RightAnswersPayCrystalsDoubledOnConsecutiveDaysAndAreSaved()
	{
		Ranger.Instance.Username = "gus";
		Facades<WebServiceFacade>.Instance.register(null, null, Ranger.Instance, "pw", "");
		WaitFor(() => Facades<WebServiceFacade>.Instance.IsSignedIn);
		AnswerTheQuiz(true);
		Assert.Equal("You got 5 of 5 right", Gui("ResultsScore").guiText);
		Assert.Equal(5, Ranger.Instance.crystals);
		// The service's first ranger record, keyed "1", receives the quiz total asynchronously,
		// hence the wait.
		WaitFor(() => service.Rangers["1"]["quizTotal"] == "5");
		Press("ResultsOk");
		Assert.Equal("Hut", Location);

		string yesterday = System.DateTime.Now.AddDays(-1).Ticks.ToString();
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
		// Writes a quiz record dated one day back under the same "1" prefix before the rebuild, so
		// the next full round counts as a consecutive day and its reward shows 10 instead of 5.
		PlayerPrefs.SetString("1_quiz", "{\"quiz\":[{\"timestamp\":\"" + yesterday + "\"},{\"questionId\":\"1\"},{\"seenQuestions\":\"\"}]}");
		Scene.Build();
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
		AnswerTheQuiz(true);
		Assert.Equal("10", Gui("ResultsReward").guiText);
	}

	[Fact]
	public void ADaysQuestionsAreAllDifferentWhenTheQuizHasFive()
	{
		string dlc = Path.Combine(Application.persistentDataPath, "Resources", "DLC");
		Directory.CreateDirectory(dlc);
		// Copies the shipped DLC files into the persistent data folder, then replaces quiz.json
		// with exactly five questions so that a day's round has to use each of them once.
		foreach (string file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "Resources", "DLC"))) File.Copy(file, Path.Combine(dlc, Path.GetFileName(file)));
		File.WriteAllText(Path.Combine(dlc, "quiz.json"), "{\"quiz\":[" + string.Join(",", Enumerable.Range(1, 5).Select(i => "{\"answer\":\"1\",\"answer1\":\"Yes\",\"answer2\":\"No\",\"answer3\":\"Maybe\",\"body\":\"Question " + i + "\",\"title\":\"\",\"imageURL\":\"\"}")) + "]}");
		// Points dataPath at the copy; the finally block restores it so later tests read the
		// shipped files.
		Application.dataPath = Application.persistentDataPath;
		try
		{
			foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
			Scene.Build();
			WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
			Random.InitState(2);
			Assert.Equal(5, AnswerTheQuiz(false).Distinct().Count());
		}
		finally
		{
			Application.dataPath = System.AppContext.BaseDirectory;
		}
	}

	[Fact]
	public void TheQuizStateSurvivesASaveAndLoad()
	{
		AnswerTheQuiz(false);
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
		Scene.Build();
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
		Facades<FlowFacade>.Instance.FollowGlobalLink("Quiz");
		Assert.Equal("QuizClosed", Location);
	}

	[Fact]
	public void EachRangerHasTheirOwnQuizAfterARestartAndASignOut()
	{
		SignIn("ann");
		Press("WelcomePlay");
		Press("HutQuiz");
		AnswerTheQuiz(false);
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
		Scene.Build();
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
		SignIn("bob");
		Press("WelcomePlay");
		Press("HutQuiz");
		// A second ranger signed in after the rebuild still gets an open quiz, and after logging
		// out and back in sees it closed.
		Assert.Equal("Quiz", Location);
		AnswerTheQuiz(false);
		Press("ResultsOk");
		LogOut();
		SignIn("bob");
		Press("WelcomePlay");
		Press("HutQuiz");
		Assert.Equal("QuizClosed", Location);
	}

	[Fact]
	public void TheNewsPageShowsItsTextScrollsAndGoesBack()
	{
		Facades<FlowFacade>.Instance.FollowGlobalLink("News");
		Assert.Equal("Ranger news", Gui("NewsPageTitle").guiText);
		Assert.StartsWith("The Yowies have new friends", Gui("NewsBody").guiText);
		float top = Gui("NewsBody").screenBounds.y;
		Press("NewsDown");
		Assert.True(Gui("NewsBody").screenBounds.y < top - 20);
		Press("NewsUp");
		// The last argument is a decimal precision, so the body must return to its first position
		// within one decimal place.
		Assert.Equal(top, Gui("NewsBody").screenBounds.y, 1);
		// Dragging the window 100 pixels up must move the body more than 50 pixels from where it
		// started.
		Drag("NewsWindow", Gui("NewsWindow").screenBounds.center - new Vector2(0, 100));
		Assert.True(Gui("NewsBody").screenBounds.y < top - 50);
		Press("NewsBack");
		Assert.Equal("IntroScreen", Location);
	}

	[Fact]
	public void ThePartnersPageListsThePartnersWithTheirLogosScrollsAndGoesBack()
	{
		Facades<FlowFacade>.Instance.FollowGlobalLink("Partners");
		Frames(2);
		Assert.Equal("Wildlife Park", Gui("ListContent_p1_0").GetGUIObject("PartnerTitle").guiText);
		Assert.Equal("Young rangers caring for the bush.", Gui("ListContent_p2_2").GetGUIObject("PartnerBody").guiText);
		WaitFor(() => Gui("ListContent_p2_0").GetGUIObject("Logo").texture != null);
		Assert.NotNull(Gui("ListContent_p2_2").GetGUIObject("Logo").texture);
		float top = Gui("ListContent_p1_0").screenBounds.y;
		Press("PartnersDown");
		Frames(10);
		Assert.True(Gui("ListContent_p1_0").screenBounds.y > top);
		Press("PartnersBack");
		Assert.Equal("IntroScreen", Location);

		// After a rebuild the partner data is not loaded yet, so the spinner shows until the list
		// fills again.
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
		Scene.Build();
		WaitFor(() => Location == "IntroScreen");
		Facades<FlowFacade>.Instance.FollowGlobalLink("Partners");
		Assert.True(Gui("PartnersSpinner").visible && !PartnersFacade.Instance._pLoaded);
		WaitFor(() => !Gui("PartnersSpinner").visible);
		Assert.Equal("Wildlife Park", Gui("ListContent_p1_0").GetGUIObject("PartnerTitle").guiText);
	}
}
