using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class QuizNewsTests : GameTest
{
	public QuizNewsTests()
	{
		Frames(2);
		WaitFor(() => Gui("IntroContent").visible);
	}

	[Fact]
	public void TheNewsPageShowsItsTextScrollsAndGoesBack()
	{
		Facades<FlowFacade>.Instance.FollowGlobalLink("News");
		Assert.Equal("Ranger news", Gui("NewsPageTitle").guiText);
		Assert.StartsWith("The Yowies have new friends", Gui("NewsBody").guiText);
		float top = Gui("NewsBody").screenBounds.y;
		Press("NewsDown");
		Assert.True(Gui("NewsBody").screenBounds.y > top);
		Press("NewsUp");
		Press("NewsUp");
		Assert.True(Gui("NewsBody").screenBounds.y < top);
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
		float top = Gui("ListContent_p1_0").screenBounds.y;
		Press("PartnersDown");
		Frames(10);
		Assert.True(Gui("ListContent_p1_0").screenBounds.y > top);
		Press("PartnersBack");
		Assert.Equal("IntroScreen", Location);
	}
}
