/*
 * Calls the spline, Bezier, easing and math helpers directly on small hand-picked inputs and
 * compares them with values worked out by hand. ParabolicMove, Rotator and TrailReset run on bare
 * GameObjects stepped by EngineHost. Gizmo tests reset EngineHost first and then read its recorded
 * line list, whose order the assertions rely on. The last test opens a bought chest in the menu to
 * check the chest model's chain materials.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The motion and math helpers, called as their callers call them (the curves, Easing and
/// MathHelper; ParabolicMove, Rotator and TrailReset on objects of their own), and ChestModel in
/// the menu's chest panel.
/// </summary>
public class MotionTests : GameTest
{
	// Six points: the curve runs from pts[1] to pts[4] over three sections.
	static readonly Vector3[] Line = { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f), new Vector3(4f, 0f, 0f), new Vector3(5f, 0f, 0f) };
	/// <summary>
	/// The curve passes through Bent's points 1 to 4. Points 0 and 5 only shape its ends.
	/// </summary>
	static readonly Vector3[] Bent = { new Vector3(0f, -1f, 0f), new Vector3(0f, 0f, 0f), new Vector3(1f, 2f, 0f), new Vector3(3f, 2f, 1f), new Vector3(4f, 0f, 0f), new Vector3(4f, -1f, 0f) };

	/// <summary>
	/// Compares by the distance between the two vectors, so the tolerance is a radius. The failure
	/// message prints both vectors.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-4f)
	{
		Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void CatmullRomRunsThroughItsInnerPointsSectionBySection()
	{
		// With three sections, t = 0, 1/3, 2/3 and 1 fall exactly on the section joints, pts[1] to
		// pts[4].
		Near(Bent[1], CRSpline.Interp(Bent, 0f));
		Near(Bent[2], CRSpline.Interp(Bent, 1f / 3f));
		Near(Bent[3], CRSpline.Interp(Bent, 2f / 3f));
		Near(Bent[4], CRSpline.Interp(Bent, 1f));
		// t = 0.5 is the middle of section 1 (from pts[2] to pts[3]); on evenly spaced points the
		// curve is the straight line, at one unit per section and per unit of the local u.
		Near(new Vector3(2.5f, 0f, 0f), CRSpline.Interp(Line, 0.5f));
		// At t = 1 the velocity is read at the end of the last section and is still one unit along
		// x.
		Near(new Vector3(1f, 0f, 0f), CRSpline.Velocity(Line, 0.5f));
		Near(new Vector3(1f, 0f, 0f), CRSpline.Velocity(Line, 1f));
		// Velocity at a point is the tangent (c - a) / 2 of its section.
		Near(0.5f * (Bent[3] - Bent[1]), CRSpline.Velocity(Bent, 1f / 3f));
	}

	[Fact]
	public void ConstantSpeedSplitsTByChordLengthAndStopsAtTheEndPoint()
	{
		// Chords: guide 1, sections 1 and 3, guide 1; total 6.
		Vector3[] pts = { new Vector3(-1f, 0f, 0f), Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(4f, 0f, 0f), new Vector3(5f, 0f, 0f) };
		// t is measured against the total of all chords, counting from pts[1]. pts[2] lies 1 unit
		// on, at 1/6, and pts[3] lies 4 units on, at 4/6. The last 2/6 falls beyond the final
		// section, so the point rests at pts[3].
		Near(pts[1], CRSpline.InterpConstantSpeed(pts, 0f));
		Near(pts[2], CRSpline.InterpConstantSpeed(pts, 1f / 6f));
		// 2.5/6 lies 1.5 units into the 3-unit section past pts[2], which on this straight line is
		// x = 2.5.
		Near(new Vector3(2.5f, 0f, 0f), CRSpline.InterpConstantSpeed(pts, 2.5f / 6f));
		Near(pts[3], CRSpline.InterpConstantSpeed(pts, 4f / 6f));
		Near(pts[3], CRSpline.InterpConstantSpeed(pts, 1f));
	}

	[Fact]
	public void SplineGizmoDrawsTwentySegmentsAndTheVelocity()
	{
		EngineHost.Reset(prefs);
		// Passing t = 0.5 also draws the velocity at that point.
		CRSpline.GizmoDraw(Bent, 0.5f);

		var lines = EngineHost.GizmoLines;
		// Twenty white segments trace the curve, and one blue line for the velocity follows them.
		Assert.Equal(21, lines.Count);
		Assert.All(lines.Take(20), l => Assert.Equal(Color.white, l.color));
		// Segments run from later to earlier points: the first ends at pts[1] and the last starts
		// at pts[4]. Each segment ends where the previous one starts, so the chain has no gaps.
		Near(Bent[1], lines[0].to);
		Near(Bent[4], lines[19].from);
		for (int i = 1; i < 20; i++)
			Near(lines[i - 1].from, lines[i].to);
		Vector3 p = CRSpline.Interp(Bent, 0.5f);
		Assert.Equal((p, p + CRSpline.Velocity(Bent, 0.5f), Color.blue), lines[20]);
	}

	[Fact]
	public void BeziersRunFromStartToEndWithTheirHandlesAsEndTangents()
	{
		Vector3 st = Vector3.zero, en = new Vector3(4f, 0f, 0f), c1 = new Vector3(1f, 2f, 0f), c2 = new Vector3(3f, 2f, 1f);
		Near(st, CubicBez.Interp(st, en, c1, c2, 0f));
		Near(en, CubicBez.Interp(st, en, c1, c2, 1f));
		// At t = 0.5 the cubic's weights are 1/8, 3/8, 3/8 and 1/8. That gives x = (3·1 + 3·3 +
		// 4)/8 = 2, y = (3·2 + 3·2)/8 = 1.5 and z = 3·1/8 = 0.375.
		Near(new Vector3(2f, 1.5f, 0.375f), CubicBez.Interp(st, en, c1, c2, 0.5f));
		Near(3f * (c1 - st), CubicBez.Velocity(st, en, c1, c2, 0f));
		Near(3f * (en - c2), CubicBez.Velocity(st, en, c1, c2, 1f));
		Near(st, QuadBez.Interp(st, en, c1, 0f));
		Near(en, QuadBez.Interp(st, en, c1, 1f));
		// The quadratic's weights are 1/4, 1/2 and 1/4, giving x = 0.5·1 + 0.25·4 = 1.5 and y =
		// 0.5·2 = 1.
		Near(new Vector3(1.5f, 1f, 0f), QuadBez.Interp(st, en, c1, 0.5f));
		Near(2f * (c1 - st), QuadBez.Velocity(st, en, c1, 0f));
		Near(2f * (en - c1), QuadBez.Velocity(st, en, c1, 1f));

		EngineHost.Reset(prefs);
		// The two red handles are drawn first, then twenty curve segments. The last segment, at
		// index 21, starts at the end point, as the segments run backwards.
		CubicBez.GizmoDraw(st, en, c1, c2, 0f);
		Assert.Equal((st, c1, Color.red), EngineHost.GizmoLines[0]);
		Assert.Equal((c2, en, Color.red), EngineHost.GizmoLines[1]);
		Near(en, EngineHost.GizmoLines[21].from);
		EngineHost.GizmoLines.Clear();
		// The quadratic draws two handles, then segments whose last one ends at the start point.
		// Its velocity line at t = 1, at index 22, runs out along 2·(en - c1).
		QuadBez.GizmoDraw(st, en, c1, 1f);
		Assert.Equal(new[] { (st, c1), (c1, en) }, EngineHost.GizmoLines.Take(2).Select(l => (l.from, l.to)));
		Assert.Equal(st, EngineHost.GizmoLines[2].to);
		Assert.Equal((en, en + 2f * (en - c1), Color.blue), EngineHost.GizmoLines[22]);
	}

	[Theory]
	[InlineData(EasingType.LINEAR, 0.5f, 0.5f)]
	[InlineData(EasingType.SINE, 0.29289f, 0.70711f)]
	[InlineData(EasingType.QUADRATIC, 0.25f, 0.75f)]
	[InlineData(EasingType.CUBIC, 0.125f, 0.875f)]
	[InlineData(EasingType.QUARTIC, 0.0625f, 0.9375f)]
	[InlineData(EasingType.QUINTIC, 0.03125f, 0.96875f)]
	public void EaseCurvesRunFromZeroToOneAndMeetInTheMiddle(EasingType type, float inMiddle, float outMiddle)
	{
		// The end values are compared through ToleranceComparer, since float curves need not hit 0
		// and 1 exactly.
		Assert.Equal((0f, 1f), (Easing.EaseIn(0, type), Easing.EaseIn(1, type)), new ToleranceComparer());
		Assert.Equal((0f, 1f), (Easing.EaseOut(0, type), Easing.EaseOut(1, type)), new ToleranceComparer());
		Assert.Equal((0f, 1f), (Easing.EaseInOut(0, type), Easing.EaseInOut(1, type)), new ToleranceComparer());
		Assert.Equal(inMiddle, Easing.EaseIn(0.5, type), 4);
		// In every row the ease-out's middle equals 1 minus the ease-in's middle.
		Assert.Equal(outMiddle, Easing.EaseOut(0.5, type), 4);
		Assert.Equal(0.5f, Easing.EaseInOut(0.5, type), 4);
		// The in-out curve's first half is the ease-in squeezed into it, the second the ease-out.
		Assert.Equal(Easing.EaseIn(0.5, type) / 2f, Easing.EaseInOut(0.25, type), 4);
		Assert.Equal(0.5f + Easing.EaseOut(0.5, type) / 2f, Easing.EaseInOut(0.75, type), 4);
	}

	[Fact]
	public void StepJumpsAtTheMiddleAndUnknownTypesThrow()
	{
		// STEP switches from 0 to 1 at exactly 0.5 in all three forms. A value outside the enum
		// throws ArgumentOutOfRangeException in each form.
		Assert.Equal(new[] { 0f, 1f, 1f }, new[] { 0.49, 0.5, 1 }.Select(s => Easing.EaseIn(s, EasingType.STEP)));
		Assert.Equal(new[] { 0f, 1f }, new[] { 0.49, 0.5 }.Select(s => Easing.EaseOut(s, EasingType.STEP)));
		Assert.Equal(new[] { 0f, 1f }, new[] { 0.49, 0.5 }.Select(s => Easing.EaseInOut(s, EasingType.STEP)));
		Assert.Throws<ArgumentOutOfRangeException>(() => Easing.EaseIn(0.5, (EasingType)99));
		Assert.Throws<ArgumentOutOfRangeException>(() => Easing.EaseOut(0.5, (EasingType)99));
		Assert.Throws<ArgumentOutOfRangeException>(() => Easing.EaseInOut(0.5, (EasingType)99));
	}

	[Fact]
	public void EaseBlendsLinearAndCurveByAccelerationAndInOutTypesTakeTheirHalves()
	{
		// 10 + 0.24·(20 - 10) = 12.4.
		Assert.Equal(12.4f, MathHelper.Lerp(10, 20, 0.24), 4);
		// At s = 0.5 the quadratic ease-in gives 0.25. An acceleration of 0.5 lands halfway
		// between linear and curve, at 0.375. An acceleration of -1 gives the ease-out's 0.75, and
		// 0 gives the linear 0.5.
		Assert.Equal(0.375f, Easing.Ease(0.5, 0.5f, EasingType.QUADRATIC), 4);
		Assert.Equal(0.75f, Easing.Ease(0.5, -1f, EasingType.QUADRATIC), 4);
		Assert.Equal(0.5f, Easing.Ease(0.5, 0f, EasingType.QUADRATIC), 4);
		// Beyond 1 the blend goes past the curve.
		Assert.Equal(0f, Easing.Ease(0.5, 2f, EasingType.QUADRATIC), 4);

		// With two types, the first type drives the first half and the second type the second
		// half. At 0.25 the result matches the plain quadratic in-out, and at 0.75 the linear half
		// gives 0.75.
		Assert.Equal(Easing.EaseInOut(0.25, EasingType.QUADRATIC), Easing.EaseInOut(0.25, EasingType.QUADRATIC, EasingType.LINEAR));
		Assert.Equal(0.75f, Easing.EaseInOut(0.75, EasingType.QUADRATIC, EasingType.LINEAR), 4);
	}

	/// <summary>
	/// Builds a bare thrower at a position and counts each raise of InitMoveAction and
	/// EndMoveAction in a two-slot array that the test reads back.
	/// </summary>
	static (ParabolicMove move, int[] raised) Thrown(Vector3 from, bool lookAtDirection = false)
	{
		ParabolicMove move = new GameObject("Thrown").AddComponent<ParabolicMove>();
		move.transform.position = from;
		move.lookAtDirection = lookAtDirection;
		int[] raised = new int[2];
		move.InitMoveAction += () => raised[0]++;
		move.EndMoveAction += () => raised[1]++;
		return (move, raised);
	}

	[Fact]
	public void ParabolicMoveArcsToItsEndPointAndRaisesItsActions()
	{
		EngineHost.Reset(prefs);
		var (move, raised) = Thrown(new Vector3(1f, 2f, 0f));
		Vector3 end = new Vector3(-3f, 2f, 5f);

		// Init raises InitMoveAction at once; EndMoveAction waits for arrival.
		move.Init(end);
		Assert.Equal(new[] { 1, 0 }, raised);
		float top = 0f;
		// Tracks the highest y reached over the flight, for up to 120 frames.
		Assert.True(EngineHost.StepUntil(() =>
		{
			top = Mathf.Max(top, move.transform.position.y);
			return raised[1] > 0;
		}, 120));
		Near(end, move.transform.position);
		// The peak of a 45 degree throw at 9.8: speedY² / (2 g) above the straight line, halfway.
		float speedY = 9.8f * Mathf.Sin(45f * Mathf.Deg2Rad);
		// Start and end are both at height 2. The launch speed is 9.8 while gravity is 9.81, so
		// the peak uses both numbers.
		Assert.Equal(2f + speedY * speedY / (2f * 9.81f), top, 2);
		// Without lookAtDirection the rotation stays at identity.
		Assert.Equal(Quaternion.identity, move.transform.rotation);
		// Ten more frames neither move it nor raise EndMoveAction a second time.
		EngineHost.Step(10);
		Assert.Equal(new[] { 1, 1 }, raised);
		Near(end, move.transform.position);
	}

	[Fact]
	public void ParabolicMoveFliesToATargetOrItsOwnRangeAndTurnsAlongItsPath()
	{
		EngineHost.Reset(prefs);
		Transform target = new GameObject("Target").transform;
		target.position = new Vector3(6f, 1f, 0f);
		var (toTarget, raised) = Thrown(Vector3.zero, true);
		// Init with a Transform flies to that target's position.
		toTarget.Init(target);
		EngineHost.Step(5);
		// With lookAtDirection the forward follows the path. It points up and toward +x early on,
		// and at its steepest on the way down its y is below -0.5.
		Vector3 rising = toTarget.transform.rotation * Vector3.forward;
		Assert.True(rising.x > 0f && rising.y > 0f, "rising: " + rising);
		float steepestDown = 0f;
		Assert.True(EngineHost.StepUntil(() =>
		{
			steepestDown = Mathf.Min(steepestDown, (toTarget.transform.rotation * Vector3.forward).y);
			return raised[1] > 0;
		}, 120));
		Assert.True(steepestDown < -0.5f, "falling: " + steepestDown);
		Near(target.position, toTarget.transform.position);

		// Without an end point it flies its own range, v² sin(2·45°) / g, and lands at launch height.
		var (free, freeRaised) = Thrown(Vector3.zero);
		// Init with no argument flies the thrower's own range along x; 9.8²/9.81 is about 9.79.
		free.Init();
		Assert.True(EngineHost.StepUntil(() => freeRaised[1] > 0, 120));
		Near(new Vector3(9.8f * 9.8f / 9.81f, 0f, 0f), free.transform.position, 1e-3f);
	}

	[Fact]
	public void RotatorTurnsAtItsSpeedAboutItsAxisLocallyOrInTheWorld()
	{
		EngineHost.Reset(prefs);
		Rotator[] rotators = new Rotator[3];
		for (int i = 0; i < 3; i++)
		{
			rotators[i] = new GameObject("Rotator" + i).AddComponent<Rotator>();
			// All three start tilted 90° about world x and turn at 90° per second about up.
			rotators[i].transform.rotation = Quaternion.AngleAxis(90f, Vector3.right);
			rotators[i].axis = Vector3.up;
			rotators[i].speed = 90f;
		}
		// Only the first turns about its own axis. The third is marked random.
		rotators[0].localAxis = true;
		rotators[2].random = true;

		// One second at 90° per second is a quarter turn.
		EngineHost.StepSeconds(1f);

		// Tilted forward, the object's own up is the world's forward: turning about it swings its
		// face to the right; turning about the world's up swings its top to the right instead.
		Near(Vector3.right, rotators[0].transform.rotation * Vector3.forward);
		Near(Vector3.forward, rotators[0].transform.rotation * Vector3.up);
		Near(new Vector3(0f, -1f, 0f), rotators[1].transform.rotation * Vector3.forward);
		Near(Vector3.right, rotators[1].transform.rotation * Vector3.up);

		// Random replaces the speed with a value between 0 and 90 that here differs from 90. The
		// object still turns at that speed about the world up, like the second rotator.
		float speed = rotators[2].speed;
		Assert.InRange(speed, 0f, 90f);
		Assert.NotEqual(90f, speed);
		Near(Quaternion.AngleAxis(speed, Vector3.up) * Vector3.forward, rotators[2].transform.rotation * Vector3.up, 1e-3f);
	}

	[Fact]
	public void TrailIsAnchoredWherePlayedStretchesWithTheObjectAndStops()
	{
		EngineHost.Reset(prefs);
		TrailReset trail = new GameObject("Arrow").AddComponent<TrailReset>();
		LineRenderer line = trail.GetComponent<LineRenderer>();
		// The trail's LineRenderer starts disabled.
		Assert.False(line.enabled);

		trail.transform.position = new Vector3(1f, 2f, 3f);
		// Play enables the line in world space, with both ends at the current position.
		trail.PlayTrail();
		Assert.True(line.enabled && line.useWorldSpace);
		Assert.Equal((trail.transform.position, trail.transform.position), (line.GetPosition(0), line.GetPosition(1)));

		trail.transform.position = new Vector3(5f, 2f, 3f);
		EngineHost.Step();
		// After one frame the start stays where the trail was played, and the end follows the
		// object.
		Assert.Equal((new Vector3(1f, 2f, 3f), new Vector3(5f, 2f, 3f)), (line.GetPosition(0), line.GetPosition(1)));

		trail.StopTrail();
		Assert.False(line.enabled);
	}

	[Fact]
	public void ChestShownInTheMenuWearsItsTypesChainsOnEveryChain()
	{
		StartMenu();
		GUIManagerMenu menu = GUIManagerMenu.instance;
		// Opens the shop directly and buys a wooden chest through buy-more, then waits up to 120
		// frames for the chest panel.
		menu.OpenShopPanelMenu();
		Click(menu.shopPanelScript.content.Find("WoodenChest").GetComponent<Button>());
		Click(menu.buyMorePanelScript.buyMoreButton);
		Assert.True(EngineHost.StepUntil(() => menu.chestPanel.activeSelf, 120));

		ChestPanel panel = menu.chestPanelScript;
		// Exactly one active ChestModel sibling of the prefab holds the model being shown.
		ChestModel chest = panel.chestPrefab.transform.parent.Cast<Transform>().Select(t => t.GetComponent<ChestModel>()).Single(c => c != null && c.gameObject.activeSelf);
		Material chains = panel.looks.Single(l => l.type == GachaManager.CHEST_TYPES.WOODEN_CHEST).chains;
		Assert.Equal(2, chest.chains.Length);
		// Each of the two chains has its own instance of the wooden look's chain material. The
		// names carry Unity's " (Instance)" suffix, the two are distinct objects and neither is
		// the shared asset.
		Assert.All(chest.chains, r => Assert.Equal(chains.name + " (Instance)", r.material.name));
		Assert.NotSame(chest.chains[0].material, chest.chains[1].material);
		Assert.NotSame(chains, chest.chains[0].material);
		// Both chain renderers sit directly under the chest.
		Assert.All(chest.chains, r => Assert.Same(chest.transform, r.transform.parent));
	}

	/// <summary>
	/// Equals checks each item of the pair within 1e-5. GetHashCode returns 0 for every pair, so
	/// hashing never separates pairs that Equals treats as equal.
	/// </summary>
	class ToleranceComparer : System.Collections.Generic.IEqualityComparer<(float, float)>
	{
		public bool Equals((float, float) a, (float, float) b) => Math.Abs(a.Item1 - b.Item1) < 1e-5f && Math.Abs(a.Item2 - b.Item2) < 1e-5f;
		public int GetHashCode((float, float) v) => 0;
	}
}
