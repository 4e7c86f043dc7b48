/*
 * Checks the guided tutorial. The constructor waits for the intro content, and each test then
 * turns the tutorial on, by joining as a new member or by SetActive, or leaves it off. Looks
 * samples a control's button appearance once a frame, so a flashing highlight shows up as two or
 * more states and a still one as a single state. Block finds the avatar builder's left-wheel
 * colour mesh, whose highlight and colour cycling are checked.
 */
using System.Collections.Generic;
using System.Linq;
using Highwire.FlowSystem;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	public TutorialTests()
	{
		Frames(2);
		WaitFor(() => Location == "IntroScreen" && Gui("IntroContent").visible);
	}

	static HashSet<GUIEd_Input.ButtonState> Looks(string name, int frames = 40)
	{
		var looks = new HashSet<GUIEd_Input.ButtonState>();
		for (int i = 0; i < frames; i++)
		{
			Frames();
			looks.Add(Gui(name).input.appearance);
		}
		return looks;
	}

	static TutorialMesh Block
	{
		get { return Object.FindObjectsOfType<TutorialMesh>().First(m => m.name == "LeftWheel_ColourBlock_01"); }
	}

	[Fact]
	public void ANewMembersTutorialHighlightsEachStepsObjectsFlashesTheWheelAndAdvancesOnThem()
	{
		Press("NavHub");
		Press("NewMemberButton");
		Frames(2);
		Assert.True(Tutorial.Instance.IsActive);
		Press("Yowie_NAP");
		Press("YowieSave");
		Assert.Equal("ChooseRanger", Location);
		WaitFor(() => Gui("MessageText").guiText == "Are you a boy or a girl ranger?");
		// Two appearances of the Boy button over 40 frames show it flashing, while NavHub is not
		// interactive.
		Assert.Equal(2, Looks("Boy").Count);
		Assert.False(Gui("NavHub").isReallyInteractive);
		Press("Boy");
		Assert.Equal("AvatarBuilder", Location);
		Frames(2);
		Assert.True(Block.IsHighlighted);
		Material material = Block.GetComponent<MeshRenderer>().sharedMaterial;
		// The highlight works on a material whose name starts with Clone.
		Assert.StartsWith("Clone", material.name);
		// More than five colours in 30 frames show the colour is changing; after AvatarNext it
		// must hold still over 10 frames.
		var colours = new HashSet<Color>();
		for (int i = 0; i < 30; i++)
		{
			Frames();
			colours.Add(material.GetColor("_Color"));
		}
		Assert.True(colours.Count > 5);
		Press("AvatarNext");
		Frames(2);
		Assert.False(Block.IsHighlighted);
		Color after = material.GetColor("_Color");
		Frames(10);
		Assert.Equal(after, material.GetColor("_Color"));
	}

	[Fact]
	public void TurnedOffTheTutorialHighlightsNothing()
	{
		Facades<FlowFacade>.Instance.FollowGlobalLink("Hub");
		Facades<FlowFacade>.Instance.FollowLink("Hut");
		Press("HutAvatar");
		Assert.Equal("AvatarBuilder", Location);
		Assert.Single(Looks("AvatarNext"));
		Assert.False(Tutorial.Instance.IsActive || Block.IsHighlighted);
	}

	[Fact]
	public void AStepsFlagsCanBeQueriedAndAStopStepEndsTheTutorial()
	{
		Tutorial.Instance.SetActive(true);
		Frames();
		Facades<FlowFacade>.Instance.FollowGlobalLink("Hub");
		Facades<FlowFacade>.Instance.FollowLink("Hut");
		WaitFor(() => Gui("MessageText").guiText == "Welcome to my hut! Open your sticker book.");
		// The animal info flag is off in the hut step and on once the sticker book step starts.
		Assert.False(Tutorial.Instance.IsFlagSet("BLOCK_ANIMAL_INFO_POPUP"));
		Press("HutStickers");
		Assert.Equal("Stickerbook", Location);
		Assert.True(Tutorial.Instance.IsFlagSet("BLOCK_ANIMAL_INFO_POPUP"));
		Frames(30);
		Assert.True(Tutorial.Instance.IsActive);
		// Pressing the message button on the stop step ends the tutorial and lands on the hub.
		Press("MessageButton");
		WaitFor(() => !Tutorial.Instance.IsActive);
		Assert.Equal("Hub", Location);
	}
}
