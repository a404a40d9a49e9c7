/*
 * Tests a trigger explosion, the helicopter and rocket power-ups, and the two mesh combiners. Body
 * makes gravity-free boxes, so only the test or the explosion changes their velocity. Triangle and
 * Parts build a root with two one-triangle children five units apart as shared input for both
 * combiners. All effects are driven by frames and simulated keys.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
	/// <summary>
	/// Gravity is off, so any velocity change comes from the explosion alone.
	/// </summary>
	static Rigidbody Body(string name, Vector3 at)
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<BoxCollider>();
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		return body;
	}

	[Fact]
	public void ABodyEnteringTheTriggerPushesNearbyBodiesAway()
	{
		GameObject mine = new GameObject("Mine");
		mine.AddComponent<BoxCollider>().isTrigger = true;
		mine.AddComponent<ExplosionTest>();
		Rigidbody near = Body("Near", new Vector3(2, 0, 0)), far = Body("Far", new Vector3(8, 0, 0));
		Rigidbody ball = Body("Ball", new Vector3(0, 3, 0));
		ball.velocity = new Vector3(0, -10, 0);
		// At 10 units per second the ball moves only one unit in 5 frames and has not yet reached
		// the trigger.
		Host.Frames(5);
		Assert.DoesNotContain("Log: Explosion Triggered", Host.Logs);
		Host.RunUntil(() => Host.Logs.Contains("Log: Explosion Triggered"), 1);
		Host.Frame();
		Assert.True(near.velocity.x > 0 && near.velocity.y > 0);
		Assert.True(ball.velocity.y > -10);
		// The far body lies outside the push and keeps zero velocity.
		Assert.Equal(Vector3.zero, far.velocity);
		// The explosion fires once, though the ball stays inside the trigger.
		Assert.Single(Host.Logs, l => l.Contains("Explosion"));
	}

	[Fact]
	public void TheBladeSpinsAndTheRocketsParticlesFollowTheKeys()
	{
		GameObject heli = new GameObject("Helicopter");
		GameObject blade = new GameObject("Blade");
		blade.transform.parent = heli.transform;
		heli.AddComponent<HelicopterPowerUp>().blade = blade.transform;
		GameObject rocket = new GameObject("Rocket");
		rocket.transform.eulerAngles = new Vector3(0, 0, 30);
		ParticleEmitter flame = new GameObject("Flame").AddComponent<ParticleEmitter>();
		flame.emit = false;
		rocket.AddComponent<RocketPowerUp>().ps = new[] { flame };
		Host.Frame();
		// The blade turns 150 degrees per frame.
		Assert.Equal(150, blade.transform.localRotation.eulerAngles.y, 3);
		// On the first frame the rocket's 30-degree roll is reset to zero.
		Assert.Equal(Vector3.zero, rocket.transform.eulerAngles);
		Assert.False(flame.emit);

		// Both C and Z make the flame emit while held and stop it on release.
		foreach (KeyCode key in new[] { KeyCode.C, KeyCode.Z })
		{
			Host.PressKey(key);
			Host.Frames(2);
			Assert.True(flame.emit);
			Host.ReleaseKey(key);
			Host.Frame();
			Assert.False(flame.emit);
		}
		// Seven frames in all, one plus three per key: 150 × 7 mod 360.
		Assert.Equal(150 * 7 % 360, blade.transform.localRotation.eulerAngles.y, 3);

		// After a crash the key is ignored and the roll is left as it is.
		Vars.crash = true;
		rocket.transform.eulerAngles = new Vector3(0, 0, 30);
		Host.PressKey(KeyCode.C);
		Host.Frame();
		Assert.False(flame.emit);
		Assert.Equal(30, rocket.transform.eulerAngles.z, 3);
	}

	static Mesh Triangle()
	{
		Mesh m = new Mesh();
		m.vertices = new[] { Vector3.zero, Vector3.right, Vector3.up };
		m.normals = new[] { Vector3.back, Vector3.back, Vector3.back };
		m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1) };
		m.triangles = new[] { 0, 1, 2 };
		return m;
	}

	static GameObject Parts(string name)
	{
		GameObject root = new GameObject(name);
		for (int i = 0; i < 2; i++)
		{
			GameObject part = new GameObject("Part" + i);
			part.transform.parent = root.transform;
			part.transform.position = new Vector3(i * 5, 0, 0);
			part.AddComponent<MeshFilter>().sharedMesh = Triangle();
			part.AddComponent<MeshRenderer>();
		}
		return root;
	}

	[Fact]
	public void ChildMeshesAreMergedIntoOneMeshWithACollider()
	{
		GameObject skinned = Parts("Skinned");
		// An empty meshFilters array makes the combiner gather the child filters itself.
		skinned.AddComponent<CombineMesh>().meshFilters = new MeshFilter[0];
		GameObject merged = Parts("Merged");
		merged.AddComponent<example>().mergeSource = true;
		Host.Frame();

		SkinnedMeshRenderer smr = skinned.GetComponent<SkinnedMeshRenderer>();
		Assert.Equal(6, smr.sharedMesh.vertexCount);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, smr.sharedMesh.triangles);
		// Each part's three vertices are bound to its own bone, in child order.
		Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, smr.sharedMesh.boneWeights.Select(w => w.boneIndex0));
		Assert.Equal(new[] { "Part0", "Part1" }, smr.bones.Select(b => b.name));
		Assert.Same(smr.sharedMesh, skinned.GetComponent<MeshCollider>().sharedMesh);
		Assert.All(skinned.transform.GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));

		Mesh mesh = merged.GetComponent<MeshFilter>().sharedMesh;
		// The merged vertices are in the root's space, so the second part's x values are offset by
		// 5.
		Assert.Equal(new[] { 0f, 1, 0, 5, 6, 5 }, mesh.vertices.Select(v => v.x));
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
		Assert.Same(mesh, merged.GetComponent<MeshCollider>().sharedMesh);
		Assert.True(merged.activeSelf && merged.renderer.enabled);
		// The merged root stays active and rendered while its source children are deactivated.
		Assert.All(merged.transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));

		// The object's own mesh is a source too: its renderer gives way to the skinned one.
		GameObject whole = Parts("Whole");
		whole.AddComponent<MeshFilter>().sharedMesh = Triangle();
		whole.AddComponent<MeshRenderer>();
		whole.AddComponent<CombineMesh>().meshFilters = new MeshFilter[0];
		Host.Frame();
		// The root's own triangle is merged as well: three triangles give 9 vertices.
		Assert.Equal(9, whole.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertexCount);
		Assert.Same(whole.GetComponent<SkinnedMeshRenderer>(), whole.renderer);
	}
}
