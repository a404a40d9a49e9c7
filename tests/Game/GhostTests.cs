/*
 * Drives the Ghostnew component through simulated frames. While recording, the ghost samples the
 * position of an object tagged Player; after a crash it replays those samples and then destroys
 * itself. MakeGhost builds the ghost with a child body that has a renderer, and sets smooth. Each
 * test then advances the Host clock and checks the recorded arrays, the static counter and the
 * shared Vars flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GhostTests : GameTest
{
	/// <summary>
	/// The object whose position the ghost records. It is created in the constructor because xUnit
	/// builds a new instance for each test.
	/// </summary>
	readonly GameObject player;
	GameObject ghost, body;

	public GhostTests()
	{
		player = new GameObject("Rider") { tag = "Player" };
	}

	/// <summary>
	/// Keeps the ghost and its body in fields so tests can check them. A destroyed Unity object
	/// compares false, and the body's renderer shows whether the ghost is visible.
	/// </summary>
	Ghostnew MakeGhost(float smooth)
	{
		ghost = new GameObject("Ghost");
		body = new GameObject("Body");
		body.transform.parent = ghost.transform;
		body.AddComponent<MeshRenderer>();
		Ghostnew g = ghost.AddComponent<Ghostnew>();
		g.smooth = smooth;
		return g;
	}

	[Fact]
	public void RecordsTheRunUntilCrashThenReplaysItAtTheSamePaceAndGoes()
	{
		Ghostnew g = MakeGhost(0.1f);
		for (int i = 1; i <= 30; i++)
		{
			player.transform.position = new Vector3(i, 0, 0);
			// The animation value cycles 1, 2, 0 as x rises by one each frame. The replay should
			// therefore restore the values sampled at x = 1, 6, 11, 16, 21 and 26, which are 1, 0,
			// 2, 1, 0, 2.
			Vars.anim = i % 3;
			Host.Frame();
		}
		Vars.crash = true;
		Host.RunSeconds(1);
		Assert.Equal(7, g.recordedRotations.length);
		Assert.False(body.renderer.enabled);

		Ghostnew.counter = 2;
		Transform t = ghost.transform;
		var replay = new List<(int frame, float x, int anim)>();
		// Replay is stepped for at most 60 frames and stops as soon as the ghost is gone.
		for (int f = 0; f < 60 && ghost; f++)
		{
			Host.Frame();
			// Only frames where the position changed are logged. Each entry marks one replayed
			// sample, and the frame gaps measure the replay pace.
			if (ghost && Vars.playback && (replay.Count == 0 || replay[^1].x != t.position.x))
				replay.Add((f, t.position.x, Vars.animrec));
		}
		Assert.False(ghost);
		Assert.Equal(1, Ghostnew.counter);
		// The last sample plays in the frame the ghost destroys itself.
		Assert.Equal(new[] { 1f, 6, 11, 16, 21, 26 }, replay.Select(r => r.x));
		Assert.Equal(new[] { 1, 0, 2, 1, 0, 2 }, replay.Select(r => r.anim));
		Assert.Equal(0, Vars.animrec);
		// Zip pairs each entry with the one before it, so every gap must be exactly 5 frames.
		Assert.All(replay.Skip(1).Zip(replay, (b, a) => b.frame - a.frame), d => Assert.Equal(5, d));
	}

	[Fact]
	public void ALoadKeepsTheGhostAndEndsTheRecordingResetAndGoalRemoveIt()
	{
		Ghostnew g = MakeGhost(0.1f);
		Host.Frames(10);
		// Loading Game destroys the player but keeps the ghost. Recording stops there, so the
		// sample count stays fixed.
		Application.LoadLevel("Game");
		Host.Frame();
		Assert.True(ghost);
		Assert.False(player);
		int samples = g.recordedRotations.length;
		Host.RunSeconds(1);
		Assert.Equal(samples, g.recordedRotations.length);

		// The reset flag removes the ghost, clears itself and leaves the counter at -1.
		Vars.reset = true;
		Host.Frame();
		Assert.False(ghost);
		Assert.False(Vars.reset);
		Assert.Equal(-1, Ghostnew.counter);

		MakeGhost(0.1f);
		Host.Frames(3);
		Vars.goal = true;
		Host.Frame();
		Assert.False(ghost);
	}

	[Fact]
	public void RecordingTimesOutAfterAHundredSeconds()
	{
		Ghostnew g = MakeGhost(7);
		Host.RunSeconds(150);
		// Samples at 0, 7, ... 98, then one at 105 after which it stops.
		Assert.Equal(16, g.recordedRotations.length);
		// cantime is expected to stay true after the time-out.
		Assert.True(g.cantime);
	}
}
