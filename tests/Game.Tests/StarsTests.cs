/*
 * Rebuilds the stars scene in code and drives it with presses on the picture, mouse moves and
 * frame advances. The scene has a picture with three trigger dots in a triangle, the game with its
 * trees and dots layout, and a painting surface. Build fills the fields every test reads and
 * resets AuroraPaint's static coverage. StarsGame's static progress and paint mode carry the
 * game's state from the picture to the painting. Connecting the dots in order earns the first half
 * of the progress, 0.5 / 3 per connection, and painting the aurora earns the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StarsTests : EngineTest
{
	List<string> heard;
	Constellation constellation;
	AuroraPaint paint;
	ConnectDot[] dots;

	// A picture as the scene and its prefab hold it: the sprite from its texture, the outline, bloom, aurora,
	// touch collider, rubber-band line and particles.
	static void Picture(GameObject root)
	{
		root.AddComponent<tk2dUIItem>();
		root.AddComponent<tk2dSpriteFromTexture>();
		root.AddComponent<BoxCollider2D>();
		GameScenes.Obj("Outline_LowRes", root, typeof(tk2dSprite));
		GameScenes.Obj("Particles", root, typeof(ParticleSystem));
		Constellation c = root.AddComponent<Constellation>();
		c.outlineMaterial = new Material((Shader)null);
		c.bloomObject = GameScenes.Obj("Bloom", root, typeof(MeshRenderer));
		c.auroraObject = GameScenes.Obj("Aurora", root, typeof(SpriteRenderer));
		// The touch collider is a trigger on a Rigidbody2D, since Unity raises 2D trigger events
		// only when one of the colliders has a Rigidbody2D.
		c.touchCollider = GameScenes.Obj("Touch", root, typeof(CircleCollider2D), typeof(Rigidbody2D));
		c.touchCollider.GetComponent<CircleCollider2D>().isTrigger = true;
		GameObject line = GameScenes.Obj("ConnectLine", root);
		GameScenes.Obj("Sprite", line, typeof(tk2dSlicedSprite));
		c.connectLine = line.AddComponent<ConnectLine>();
	}

	// The stars scene: the picture (only the game's fallback, AlolanRaichu, ships: one opaque colour), its three dots,
	// the trees, the painting, the game and its screen.
	void Build()
	{
		heard = GameScenes.CameraAndAudio();
		// a fresh player has painted nothing
		typeof(AuroraPaint).GetField("percentFilled", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, 0f);

		GameObject layout = GameScenes.Prefab("Dots_AlolanRaichu");
		// Dot0 is bottom left, Dot1 top and Dot2 bottom right, each with a 60-unit trigger radius.
		Vector3[] at = { new Vector3(-300, -200), new Vector3(0, 300), new Vector3(300, -200) };
		for (int i = 0; i < 3; i++)
		{
			GameObject dot = GameScenes.Obj("Dot" + i, layout, typeof(tk2dSprite), typeof(CircleCollider2D));
			dot.transform.localPosition = at[i];
			dot.GetComponent<CircleCollider2D>().radius = 60;
			dot.GetComponent<CircleCollider2D>().isTrigger = true;
			GameScenes.Obj("GuideStar", dot, typeof(tk2dSprite));
			dot.AddComponent<ConnectDot>();
		}
		Picture(GameScenes.Prefab("Constellation"));
		GameObject scene = new GameObject("Constellation");
		// The picture, the game and the painting are each built inactive and activated once every
		// field is set, so their components wake with the fields in place.
		scene.SetActive(false);
		Picture(scene);
		constellation = scene.GetComponent<Constellation>();
		constellation.bloomCamera = GameScenes.Obj("BloomCamera", null, typeof(Camera)).GetComponent<Camera>();
		scene.SetActive(true);

		GameObject game = new GameObject("Game");
		game.SetActive(false);
		StarsGame stars = game.AddComponent<StarsGame>();
		stars.constellationPrefab = RegisteredConstellation("Constellation");
		stars.treesHolder = GameScenes.Obj("Trees", null);
		GameScenes.Obj("Tree", stars.treesHolder);
		stars.dotsLayout = new[] { layout };
		game.AddComponent<UIManager_Stars>();
		game.SetActive(true);

		GameObject painting = new GameObject("Paint");
		painting.SetActive(false);
		painting.AddComponent<tk2dUIItem>();
		paint = painting.AddComponent<AuroraPaint>();
		paint.paintMaterial = new Material((Shader)null);
		paint.auroraMaterial = new Material((Shader)null);
		paint.paintBrush = GameScenes.Obj("Brush", painting, typeof(SpriteRenderer));
		GameScenes.Obj("Mask", paint.paintBrush, typeof(ToJ.Mask), typeof(MeshRenderer)).GetComponent<Renderer>().sharedMaterial = new Material((Shader)null);
		paint.paintCanvas = GameScenes.Obj("Canvas", painting, typeof(MeshRenderer));
		paint.paintCamera = GameScenes.Obj("PaintCamera", painting, typeof(Camera)).GetComponent<Camera>();
		painting.SetActive(true);
		Frames(0.7f);
		// The dots are read from the scene picture after the frames, not from the layout built
		// above.
		dots = constellation.GetComponentsInChildren<ConnectDot>();
	}

	static Constellation RegisteredConstellation(string name)
	{
		return Resources.Load<GameObject>("Tests/" + name).GetComponent<Constellation>();
	}

	// Presses on the picture at the dot; the drag then goes on through DragTo.
	void PressAt(ConnectDot dot)
	{
		constellation.GetComponent<tk2dUIItem>().HostPress(GameScenes.ToScreen(dot.transform.position));
		Frames(0.1f);
	}

	static void DragTo(Vector3 world)
	{
		// Moving the mouse position carries on the drag that PressAt began; the frames let the
		// game read it.
		Input.mousePosition = GameScenes.ToScreen(world);
		Frames(0.1f);
	}

	static void Release()
	{
		Input.ReleaseMouse(0, Input.mousePosition);
		Frames(0.1f);
	}

	[Fact]
	public void ConnectingTheDotsAndPaintingCompletesThePictureAndTheNextSlidesIn()
	{
		Build();
		PressAt(dots[0]);
		DragTo(dots[1].transform.position);
		DragTo(dots[2].transform.position);
		// Reaching Dot1 and Dot2 makes two of the three connections, each worth 0.5 / 3, so
		// progress is about 0.3333.
		Assert.Equal(2 * 0.5f / 3, StarsGame.progress, 4);
		DragTo(dots[0].transform.position);
		Release();
		Assert.True(constellation.allDotsConnected);
		Assert.True(StarsGame.paintMode);
		Assert.True(constellation.auroraObject.activeSelf);
		Frames(1.5f);

		paint.GetComponent<tk2dUIItem>().HostPress(GameScenes.ToScreen(Vector3.zero));
		DragTo(new Vector3(200, 100));
		// what the paint camera drew of the strokes: the whole canvas
		RenderTexture.active = paint.paintTexture;
		GL.Clear(false, true, Color.white);
		RenderTexture.active = null;
		bool complete = false;
		System.Action done = () => complete = true;
		EventController.Instance.OnRoundComplete += done;
		Release();
		Assert.Equal(1f, StarsGame.progress);
		Frames(1.5f);
		// Unsubscribed before asserting, so the static event keeps no handler from this test.
		EventController.Instance.OnRoundComplete -= done;
		Assert.True(complete);

		GameScenes.Crack();
		Frames(1.2f);
		// A destroyed Unity object compares false: the finished picture is gone, and the next one
		// has slid to x = 0 with progress back at 0.
		Assert.False(constellation);
		Assert.Equal(0f, StarsGame.currConstellation.transform.position.x);
		Assert.Equal(0f, StarsGame.progress);
	}

	[Fact]
	public void ADotOutOfOrderIsNotCountedAndAReleaseMidLineGoesBack()
	{
		Build();
		PressAt(dots[0]);
		DragTo(dots[2].transform.position);
		// Jumping to Dot2 first counts nothing and leaves Dot1 as the next dot.
		Assert.Equal(0f, StarsGame.progress);
		Assert.Same(dots[1], constellation.nextDot);

		DragTo(dots[1].transform.position);
		DragTo(new Vector3(150, 50));
		Release();
		// After a release partway to Dot2 the next dot is Dot1 again. Pressing there and reaching
		// Dot2 brings progress to two shares.
		Assert.Same(dots[1], constellation.nextDot);
		PressAt(dots[1]);
		DragTo(dots[2].transform.position);
		Assert.Equal(2 * 0.5f / 3, StarsGame.progress, 4);
	}

	// A texture whose left columns are opaque: the coverage sampling sees columns of 49.
	static Texture2D Covered(int columns)
	{
		RenderTexture.active = new RenderTexture(100, 100, 0);
		GL.Clear(false, true, Color.white);
		Texture2D texture = new Texture2D(100, 100);
		// Copies a strip 2 × columns pixels wide from the white target: 40 gives 80 of 100
		// columns, four fifths, which ends painting; 39 gives 78, which does not.
		texture.ReadPixels(new Rect(0, 0, 2 * columns, 100), 0, 0);
		RenderTexture.active = null;
		return texture;
	}

	// Measured against the picture the game loaded, which is opaque all over.
	[Theory]
	[InlineData(40, true)]
	[InlineData(39, false)]
	public void PaintingEndsAtFourFifthsOfThePicture(int painted, bool ends)
	{
		Build();
		AuroraPaint.CheckPercentComplete(false, Vector3.zero, Covered(painted));
		Assert.Equal(ends, !AuroraPaint.canPaint);
	}

	[Fact]
	public void TheHintFingerShowsTheFirstLineAndAnIdleLineFollows()
	{
		Build();
		Frames(1.5f);
		GuideFinger finger = Object.FindObjectOfType<GuideFinger>();
		Assert.NotNull(finger);
		// After 1.5 s the hint finger is between Dot0 and Dot1, and a second later it is at Dot1.
		Assert.InRange(finger.transform.position.x, dots[0].transform.position.x, dots[1].transform.position.x);
		Frames(1);
		Assert.Equal(dots[1].transform.position.x, finger.transform.position.x, 0);
		Assert.DoesNotContain("stars_04", heard);
		// The idle line stars_04 is heard only after eight more seconds without input.
		Frames(8);
		Assert.Contains("stars_04", heard);
	}

	[Theory]
	[InlineData(100, 100, 45)]
	[InlineData(-100, 0, 180)]
	[InlineData(0, -100, 270)]
	public void TheLineTurnsToItsEnd(float x, float y, float angle)
	{
		Build();
		PressAt(dots[0]);
		DragTo(dots[0].transform.position + new Vector3(x, y));
		Frames(0.5f);
		// eulerAngles reports 0 to 360, so a drag straight down reads 270 rather than -90, and
		// (100, 100) gives 45.
		Assert.Equal(angle, constellation.connectLine.transform.eulerAngles.z, 1);
	}
}
