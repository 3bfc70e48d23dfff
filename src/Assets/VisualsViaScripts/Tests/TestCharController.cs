/*
 * Test character driven by WASD and mouse input. Each frame it rebuilds an InputPacket and moves
 * the rigidbody, publishes its position as the global shader vector _PlayerPos, and outlines a
 * fake interactive within 5 units. Holding Space hides that object and rebuilds the Spine skin
 * with an extra part. A skin is built by merging the listed part skins into one, repacking them
 * into a single atlas, and applying the result to the skeleton.
 */
#pragma warning disable 0649
using System;
using Spine.Unity;
using Spine;
using Spine.Unity.AttachmentTools;
using UnityEngine;
using UnityEngine.Serialization;

public class TestCharController : MonoBehaviour, IHasSkeletonDataAsset
{
	public float speed;
	
	public Rigidbody rb;
	public SkeletonAnimation anim;
	public AnimationsContainer animations;
	public GameObject fakeInteractive;

	/// <summary>
	/// Set to the last instance that ran Awake; TestCameraController reads it.
	/// </summary>
	public static TestCharController Inst;

	private InputPacket inputState;
	
	public SkeletonDataAsset SkeletonDataAsset => anim.SkeletonDataAsset;

	/// <summary>
	/// Part skin names merged into the equipped skin; names not found in the skeleton data are
	/// skipped.
	/// </summary>
	string[] skins = new[]
	{
		"ARM_Left 1", "ARM_Left_2", "ARM_Right_1", "ARM_Right_2",
		"Ass", "Body", "Head", "LEG_Left_1", "LEG_Left_2",
		"LEG_Right_1", "LEG_Right_2", "Shoes_Up_Left", "Shoes_Up_Right",
		"Weapon_Rifle"
	};

	private void Awake()
	{
		Inst = this;
	}

	private void Start()
	{
		InitSkin();
		InitAnim();

		// Moved to the character's parent so it no longer follows the character.
		fakeInteractive.transform.SetParent(transform.parent);
	}

	private void Update()
	{
		UpdateInput();
		UpdateAnimation();
		UpdateMove();
		
		Shader.SetGlobalVector("_PlayerPos", transform.position);

		// GetKey is true on every frame the key is held, so the skin is rebuilt on each of those
		// frames.
		if (Input.GetKey(KeyCode.Space))
		{
			PickupFakeInteractive();
		}

		var dist = Vector2.Distance(transform.position, fakeInteractive.transform.position);
		fakeInteractive.GetComponent<Renderer>().material.SetFloat("_Outline",
			dist < 5 ? 1 : 0);
	}

	private void PickupFakeInteractive()
	{
		fakeInteractive.SetActive(false);
		InitSkin("Halk/BodyHalk");
	}

	private void UpdateInput()
	{
		// A fresh packet each frame resets movement; opposite keys cancel, so W with S gives y =
		// 0.
		inputState = new InputPacket();
		if (Input.GetKey(KeyCode.W)) inputState.move.y++;
		if (Input.GetKey(KeyCode.S)) inputState.move.y--;
		if (Input.GetKey(KeyCode.D)) inputState.move.x++;
		if (Input.GetKey(KeyCode.A)) inputState.move.x--;
        
		// GetKeyDown is true only on the frame the button goes down.
		inputState.attack = Input.GetKeyDown(KeyCode.Mouse0);
		inputState.melee = Input.GetKeyDown(KeyCode.Mouse1);
	}

	private void UpdateAnimation()
	{
	}

	private void UpdateMove()
	{
		// Not normalized: with W and D held at speed 4, the magnitude is about 5.66.
		Vector3 move = inputState.move * speed;
		// Rotating 60° about x turns screen-up input (0,1,0) into (0,0.5,0.866).
		move = Quaternion.Euler(60f, 0, 0) * move;
		rb.velocity = move;
	}

	/// <summary>
	/// Builds a new skin on each call, so an added skin is lost at the next call without add.
	/// </summary>
	private void InitSkin(string add = null)
	{
		var skin = new Skin("Equips");
		EquipBaseSkins(skin, add);
		RepackAndApply(skin);
	}

	private void InitAnim()
	{
	}

	private void EquipBaseSkins(Skin skin, string add)
	{
		foreach (var n in skins)
		{
			var s = anim.Skeleton.Data.FindSkin(n);
			if(s != null) skin.AddSkin(s);
		}

		if (add != null)
		{
			var s = anim.Skeleton.Data.FindSkin(add);
			if (s != null) skin.AddSkin(s);
		}
	}

	/// <summary>
	/// GetRepackedSkin merges the attachments into one texture based on the first atlas material.
	/// The slots are then reset to setup pose and the animation state is applied again, so the
	/// current pose shows the new attachments.
	/// </summary>
	private void RepackAndApply(Skin skin)
	{
		var repackedSkin = 
			skin.GetRepackedSkin("Repacked",
				anim.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial,
				out var rpkMaterial, out var rpkTexture);
		skin.Clear();
		anim.Skeleton.Skin = repackedSkin;
		anim.Skeleton.SetSlotsToSetupPose();
		anim.AnimationState.Apply(anim.Skeleton);
	}
}

/// <summary>
/// A skin name chosen through the Spine skin picker in the inspector.
/// </summary>
[Serializable]
public class SkinName
{
	[SpineSkin]
	public string name;
}
