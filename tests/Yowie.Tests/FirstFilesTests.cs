/*
 * Unit tests on single game components that do not use GameTest. The constructor destroys every
 * object left over from an earlier test. The assembly attribute runs tests one at a time, since
 * they share one scene and one player loop. Each test builds its own objects, advances PlayerLoop
 * by hand, and checks the level tables, block reset, spinning and bobbing, mesh colours, bubble
 * pulsing, material flashing, radio selection, request lookups and the JSON value objects.
 */
using System.IO;
using System.Linq;
using GameDefines;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FirstFilesTests
{
	public FirstFilesTests()
	{
		foreach (Transform t in Object.FindObjectsOfType<Transform>()) Object.DestroyImmediate(t.gameObject);
	}

	[Fact]
	public void LevelTablesClampTheLevel()
	{
		// Out-of-range input does not fail. Level 0 gives 0 XP and 99 gives the last table entry;
		// for the other tables, -5 gives 100 XP and 50 gives 12 crystals.
		Assert.Equal(0, GlobalDefines.getLevelXP(0));
		Assert.Equal(GlobalDefines._levelXP.Last(), GlobalDefines.getLevelXP(99));
		Assert.Equal(100, GlobalDefines.getXPForLevel(-5));
		Assert.Equal(12, GlobalDefines.getCrystalsForLevel(50));
	}

	[Fact]
	public void BlocksGoBackToTheirStartWhenReEnabled()
	{
		var stack = new GameObject("Blocks");
		// The block is positioned while the stack is inactive. Once the stack is active, ten
		// frames let it fall below y 1 before the toggle is checked.
		stack.SetActive(false);
		var block = new GameObject("Block");
		block.transform.parent = stack.transform;
		block.transform.localPosition = new Vector3(0, 1, 0);
		Rigidbody body = block.AddComponent<Rigidbody>();
		stack.AddComponent<FruitFlingerBlocks>();
		stack.SetActive(true);
		PlayerLoop.RunFrames(10);
		Assert.True(block.transform.localPosition.y < 1f);
		stack.SetActive(false);
		// Turning the stack off and on must put the block back at y 1 and zero its velocity.
		stack.SetActive(true);
		Assert.Equal(new Vector3(0, 1, 0), block.transform.localPosition);
		Assert.Equal(Vector3.zero, body.velocity);
	}

	[Fact]
	public void CubeSpinsAboutItsForwardAxisUntilPaused()
	{
		var cube = new GameObject("Cube").AddComponent<CubeRotator>();
		PlayerLoop.RunFrames(50);
		// After 50 frames the cube sits at 15 degrees about z. It must still be there after 50
		// more frames once paused.
		Assert.Equal(15f, cube.transform.localEulerAngles.z, 2);
		cube.togglePauseRotation();
		PlayerLoop.RunFrames(50);
		Assert.Equal(15f, cube.transform.localEulerAngles.z, 2);
	}

	[Fact]
	public void ColourBlockPaintsItsFourCorners()
	{
		var block = new ColourBlock();
		// Four zeroed vertices give the mesh the four corners that setColour has to colour.
		block.mesh = new Mesh { vertices = new Vector3[4] };
		block.setColour(Color.red);
		Assert.Equal(new[] { Color.red, Color.red, Color.red, Color.red }, block.mesh.colors);
	}

	[Fact]
	public void BoatBobsAroundWhereItStarted()
	{
		var boat = new GameObject("Boat").AddComponent<BoatRocker>();
		boat.transform.localPosition = new Vector3(0, 10, 0);
		float before = Time.realtimeSinceStartup;
		PlayerLoop.RunFrame();
		float after = Time.realtimeSinceStartup, y = boat.transform.localPosition.y - 10;
		// The expected offset is a sine of 0.18 cycles per second with amplitude 1.5. Since the
		// frame's exact time lies between the two readings, y must fall between their values, with
		// 0.01 of slack.
		float a = Mathf.Sin(before * Mathf.PI * 2 * 0.18f) * 1.5f, b = Mathf.Sin(after * Mathf.PI * 2 * 0.18f) * 1.5f;
		Assert.InRange(y, Mathf.Min(a, b) - 0.01f, Mathf.Max(a, b) + 0.01f);
	}

	[Fact]
	public void BubblesPulseOnAndOff()
	{
		var emitter = new GameObject("Bubbles");
		ParticleEmitter particles = emitter.AddComponent<ParticleEmitter>();
		emitter.AddComponent<BubbleEmitterController>();
		bool seenOn = false, seenOff = false;
		// Allows up to 400 frames with a 20 ms sleep each, stopping as soon as emit has been seen
		// both true and false.
		for (int i = 0; i < 400 && !(seenOn && seenOff); i++)
		{
			PlayerLoop.RunFrame();
			System.Threading.Thread.Sleep(20);
			seenOn |= particles.emit;
			seenOff |= !particles.emit;
		}
		Assert.True(seenOn && seenOff);
	}

	[Fact]
	public void FlashingMaterialPulsesThenRestoresItsColour()
	{
		var shared = new Material((Shader)null);
		shared.SetColor("_Color", Color.red);
		var flash = new FlashMaterial(shared) { ColourProperty = "_Color" };
		flash.AddFlashingRequest();
		while (Mathf.Abs(Time.time % 1f - 0.5f) > 0.005f) PlayerLoop.RunFrame();
		flash.Update();
		Color high = flash.ClonedMaterial.GetColor("_Color");
		Assert.True(high.r > 0.99f && high.g > 0.99f && high.b > 0.99f);
		flash.RemoveFlashingRequest();
		flash.Update();
		// After the request is removed, the clone goes back to red and the shared material stays
		// red, so the flash works on its own cloned material.
		Assert.Equal(Color.red, flash.ClonedMaterial.GetColor("_Color"));
		Assert.Equal(Color.red, shared.GetColor("_Color"));
	}

	[Fact]
	public void RadioSelectorShowsExactlyOneObject()
	{
		var selector = new GameObject("Selector").AddComponent<ObjectRadioSelector>();
		selector._objects = new[] { new GameObject("a"), new GameObject("b"), new GameObject("c") };
		selector.Select(1);
		// Selecting index 1 of three leaves only the second object active.
		Assert.Equal(new[] { false, true, false }, selector._objects.Select(o => o.activeSelf));
	}

	[Fact]
	public void RequestAnswersEmptyForMissingKeys()
	{
		var request = new DataBaseRequest();
		request.requestStrings["command"] = "login";
		request.responseStrings.Add(new System.Collections.Generic.KeyValuePair<string, string>("error", "wrong password"));
		Assert.Equal("command", request.getRequestKey(0));
		// An index past the one request key, and later a missing response key, both give an empty
		// string. error is read from the response's error entry.
		Assert.Equal(string.Empty, request.getRequestValue(1));
		Assert.Equal("wrong password", request.error);
		Assert.False(request.responseContainsKey("json"));
		Assert.Equal(string.Empty, request.getResponseValue("json"));
	}

	[Fact]
	public void QuestionAndNewsAreReadFromJson()
	{
		var question = new QuestionVO(JsonMapper.ToObject("{\"answer\":\"2\",\"answer1\":\"Gum leaves\",\"answer2\":\"Bamboo\",\"answer3\":\"Fish\",\"body\":\"What do koalas eat?\",\"title\":\"Q1\",\"imageURL\":\"\"}"));
		// The options come from answer1 to answer3, in that order.
		Assert.Equal(new[] { "Gum leaves", "Bamboo", "Fish" }, question.options);
		Assert.Equal("2", question.answer);
		var news = new NewsVO(JsonMapper.ToObject("{\"body\":\"b\",\"title\":\"Hello\",\"url\":\"u\",\"imageURL\":\"i\"}"));
		Assert.Equal("Hello", news.title);
		// NewsVO throws KeyNotFoundException when body, url or imageURL is missing.
		Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => new NewsVO(JsonMapper.ToObject("{\"title\":\"t\"}")));
	}

	[Fact]
	public void PartnerDownloadsItsImage()
	{
		// A local temp file's URI serves as the image address. Polling then allows up to 200 × 10
		// ms = 2 s for the download.
		string file = Path.GetTempFileName();
		var partner = new PartnerVO(JsonMapper.ToObject("{\"id\":\"1\",\"body\":\"b\",\"title\":\"Zoo\",\"url\":\"u\",\"imageURL\":\"" + new System.Uri(file).AbsoluteUri + "\"}"));
		for (int i = 0; i < 200 && !partner.imageDownloader.isDone; i++) System.Threading.Thread.Sleep(10);
		Assert.True(partner.imageDownloader.isDone);
		Assert.Null(partner.imageDownloader.error);
	}

}
