// Area 18 (decor): the hat and skin registry, the unlock screen, pickups, bulk unlock and the player wearing them.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test loads pcBoot through Begin with a builder callback, then runs at least one frame with
/// Stub.Step before it calls the decor manager or checks the save data.
/// </summary>
public class DecorTests : EngineTest
{
	/// <summary>
	/// Lines rows are keyed Decor_&lt;id&gt;_Name and Decor_&lt;id&gt;_Desc with lower-case ids.
	/// Engine prepends the "Key,english" header. The unlock screen test reads Gold/Shiny from here,
	/// and GetDecorNameAndDescription("") reads the Default row, giving Nothing/Plain.
	/// </summary>
	internal const string cLines = "Decor_tophat_Name,Top Hat\nDecor_tophat_Desc,Very tall\nDecor_cap_Name,Cap\nDecor_cap_Desc,Sporty\n"
		+ "Decor_gold_Name,Gold\nDecor_gold_Desc,Shiny\nDecor_Default_Name,Nothing\nDecor_Default_Desc,Plain\n";

	internal static GameObject Child(GameObject inParent, string inName, params System.Type[] inTypes)
	{
		GameObject go = new GameObject(inName, inTypes);
		// The ternary uses Unity's object-to-bool conversion, so a null or destroyed parent leaves
		// the new object at the scene root.
		go.transform.SetParent(inParent ? inParent.transform : null);
		return go;
	}

	/// <summary>A decor list under inParent whose hat root holds TopHat (cost 50) and Cap, with the skin asset given.</summary>
	internal static pcDecor_DecorList DecorList(GameObject inParent, pcDecor_SkinDefinitionScriptableObject inSkin)
	{
		pcDecor_DecorList list = Child(inParent, "DecorList").AddComponent<pcDecor_DecorList>();
		list._HatRoot = Child(list.gameObject, "Hats").transform;
		// Creation order fixes the registry order the tests index: _Hats[0] is TopHat and _Hats[1]
		// is Cap. Cap keeps the default cost.
		Child(list._HatRoot.gameObject, "TopHat").AddComponent<pcDecor_HatDefinition>()._Cost = 50;
		Child(list._HatRoot.gameObject, "Cap").AddComponent<pcDecor_HatDefinition>();
		// The list holds only this one skin. UnlockAllDecors therefore ends with tophat, cap,
		// gold, and bulk unlock counts a single unlocked skin.
		list._Skins.Add(inSkin);
		return list;
	}

	internal static pcDecor_SkinDefinitionScriptableObject Skin(string inName)
	{
		pcDecor_SkinDefinitionScriptableObject skin = ScriptableObject.CreateInstance<pcDecor_SkinDefinitionScriptableObject>();
		skin.name = inName;
		// The body material takes the skin's name and the hands material adds "Hands". The equip
		// test tells them apart on the renderers by these names.
		skin._Material = new Material(Shader.Find("Skin")) { name = inName };
		skin._SkinMaterial = new Material(Shader.Find("Skin")) { name = inName + "Hands" };
		return skin;
	}

	/// <summary>The engine object as the boot scene holds it with the save store, lines and the decor manager (with its unlock screen).</summary>
	internal static GameObject Engine(pcDecor_SkinDefinitionScriptableObject inSkin, string inLines = cLines)
	{
		GameObject engine = Scenes.BuildEngineObject();
		engine.AddComponent<pcEventSystem>();
		engine.AddComponent<pcPersistentData>();
		engine.AddComponent<pcLocalizer>();
		// The line table is parsed from the text asset, so decor names and descriptions come from
		// cLines unless a test passes other lines.
		engine.AddComponent<pcCutsceneLinesLibrary>()._SourceAssets = new[] { new TextAsset("Key,english\n" + inLines) };
		pcDecorManager manager = Child(engine, "DecorManager").AddComponent<pcDecorManager>();
		manager._DecorList = DecorList(manager.gameObject, inSkin);
		manager._myDecorUnlockScreen = Child(manager.gameObject, "UnlockScreen").AddComponent<Canvas>();
		GameObject panel = Child(manager._myDecorUnlockScreen.gameObject, "Panel", typeof(Animator));
		// DecorName is created before DecorDesc. The unlock screen test reads the texts by index,
		// 0 as the name and 1 as the description, so this order matters.
		Child(panel, "DecorName", typeof(TextMeshProUGUI));
		Child(panel, "DecorDesc", typeof(TextMeshProUGUI));
		Child(panel, "DecorSprite", typeof(Image));
		// With a clip assigned, IsPlaying can report true once the unlock screen plays the
		// fanfare.
		manager._UnlockDecorFanfare2._Clip = new AudioClip { name = "Fanfare" };
		return engine;
	}

	/// <summary>A player wearing decors: its own decor list, a head bone, and body, arms, hands, head and hair renderers.</summary>
	internal static pcPlayer_DecorConfigurator Player(pcDecor_SkinDefinitionScriptableObject inSkin)
	{
		GameObject player = new GameObject("Player");
		// The player carries its own decor list. EquipDecorTemporarily is handed hats from this
		// list, found with GetComponentInChildren.
		DecorList(player, inSkin);
		pcPlayer_DecorConfigurator decor = player.AddComponent<pcPlayer_DecorConfigurator>();
		decor._HatDefaultAttachment = Child(player, "HeadBone").transform;
		// Each renderer gets two materials, a named "Base" one first and an unnamed second. After
		// SetEquippedSkin(null) the test expects the body to show "Base (Instance)", Unity's name
		// for a copied material.
		Renderer Mesh(string inName) { Renderer r = Child(player, inName).AddComponent<MeshRenderer>(); r.sharedMaterials = new[] { new Material(Shader.Find("Base")) { name = "Base" }, new Material(Shader.Find("Base")) }; return r; }
		decor._BodyRenderer = Mesh("Body"); decor._ArmsRenderer = Mesh("Arms"); decor._HandsRenderer = Mesh("Hands"); decor._HeadRenderer = Mesh("Head");
		decor._HairRenderersRoot = Mesh("Hair").transform;
		return decor;
	}

	static pcDecorManager Decor => Object.FindObjectOfType<pcDecorManager>();
	static pcPersistentData Save => pcPersistentData.Instance;
	/// <summary>
	/// Enumerating a Transform yields only its direct children, so this lists the active hats
	/// attached straight to the head bone.
	/// </summary>
	static string[] Worn(pcPlayer_DecorConfigurator inPlayer) => inPlayer._HatDefaultAttachment.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

	[Fact]
	public void UnlockAndEquipAreSavedAndWornByThePlayer()
	{
		pcDecor_SkinDefinitionScriptableObject gold = Skin("Gold");
		pcPlayer_DecorConfigurator player = null;
		Begin("pcBoot", () => { Engine(gold); player = Player(gold); });
		Stub.Step();
		Assert.Empty(Worn(player));

		Decor.UnlockDecor("TopHat");
		Decor.SetEquippedHat(Decor._DecorList._Hats[0]);
		Decor.SetEquippedDecor(gold);
		// UnlockDecor("TopHat") stores the id lower-cased. Equipping _Hats[0] saves the same id
		// and activates the TopHat child on the head bone.
		Assert.Equal(("tophat", "tophat", "TopHat"), (Save._UnlockedDecors.Single(), Save._PlayerAvatar._CurrentHat, Worn(player).Single()));
		Assert.Equal(("Gold", "GoldHands"), (player._BodyRenderer.sharedMaterial.name, player._HandsRenderer.sharedMaterial.name));
		// Arms use both skin materials in the order hands then body, unlike the body and hands
		// renderers.
		Assert.Equal(new[] { "GoldHands", "Gold" }, player._ArmsRenderer.sharedMaterials.Select(m => m.name));

		player.EquipDecorTemporarily(player.GetComponentInChildren<pcDecor_DecorList>()._Hats[1]);
		// A temporary equip swaps the worn hat to Cap but leaves the saved current hat as tophat.
		Assert.Equal(("Cap", "tophat"), (Worn(player).Single(), Save._PlayerAvatar._CurrentHat));
		Decor.SetEquippedSkin(null);
		Assert.Equal("Base (Instance)", player._BodyRenderer.sharedMaterial.name);
	}

	[Fact]
	public void RegistryRulesCyclingCheatsAndNames()
	{
		pcDecor_SkinDefinitionScriptableObject gold = Skin("Gold");
		Begin("pcBoot", () => Engine(gold));
		Stub.Step();
		pcDecorManager decor = Decor;
		decor.UnlockDecor("Cap");
		decor.UnlockDecor("cap");
		decor.UnlockDecor("crown");
		// Ids are lower-cased and stored once each, so "Cap" and "cap" give one entry. An id with
		// no hat or skin, such as crown, is still stored.
		Assert.Equal(new[] { "cap", "crown" }, Save._UnlockedDecors);
		// The lookup ignores case. The hat count is 1 although two ids are stored, because crown
		// matches no hat.
		Assert.True(decor.IsDecorUnlocked("CAP") && !decor.IsDecorUnlocked("tophat") && decor.GetUnlockedHatCount() == 1);

		decor.UnlockDecor("tophat");
		string[] cycle = Enumerable.Range(0, 4).Select(i => { decor.AdvanceCurrentPlayerHat(); return Save._PlayerAvatar._CurrentHat; }).ToArray();
		// Starting from no hat, forward cycling runs through tophat, cap, then "" (the no-hat
		// slot), and wraps back to tophat.
		Assert.Equal(new[] { "tophat", "cap", "", "tophat" }, cycle);
		decor.AdvanceCurrentPlayerHat(false);
		decor.AdvanceCurrentPlayerHat(false);
		// Two backward steps from tophat go through the empty slot to cap.
		Assert.Equal("cap", Save._PlayerAvatar._CurrentHat);
		Assert.False(decor.AreAllDecorsUnlocked());
		decor.UnlockAllDecors();
		// Afterwards the list is exactly the registry ids in hat-then-skin order, so crown is no
		// longer in it.
		Assert.True(decor.AreAllDecorsUnlocked() && Save._UnlockedDecors.SequenceEqual(new[] { "tophat", "cap", "gold" }));
		pcDecorManager.GetDecorNameAndDescription("", out string name, out string desc);
		Assert.Equal("Nothing/Plain", name + "/" + desc);

		Save._UnlockedDecors.Clear();
		pcConfig.Instance.SetBool("CHEATS.AllDecors", true);
		// The AllDecors cheat flag alone unlocks nothing. It takes effect only once
		// isDevelopmentBuild is also true.
		Assert.False(decor.IsDecorUnlocked("tophat"));
		Application.isDevelopmentBuild = true;
		Assert.True(decor.IsDecorUnlocked("tophat"));
	}

	[Fact]
	public void UnlockScreenShowsTheDecorAndHidesAfterItsAnimation()
	{
		pcDecor_SkinDefinitionScriptableObject gold = Skin("Gold");
		gold._PreviewSprite = Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
		Begin("pcBoot", () => Engine(gold));
		Stub.Step();
		Canvas screen = Decor._myDecorUnlockScreen;
		// After the first frame the unlock screen is hidden until something shows it.
		Assert.False(screen.gameObject.activeSelf);

		// "Gold" resolves to the gold skin. Its localized name and description, its preview sprite
		// and the fanfare all come from that lookup.
		Decor.ShowUnlockScreen("Gold");
		Assert.Equal("Gold", screen.GetComponentsInChildren<TextMeshProUGUI>()[0].text);
		Assert.Equal("Shiny", screen.GetComponentsInChildren<TextMeshProUGUI>()[1].text);
		Assert.Same(gold._PreviewSprite, screen.GetComponentInChildren<Image>().sprite);
		Assert.True(Decor._UnlockDecorFanfare2.IsPlaying());
		Stub.Step(50);
		// The screen is still up 50 frames in and gone by 65. The hiding waits on the panel's
		// animation, not on the show call.
		Assert.True(screen.gameObject.activeSelf);
		Stub.Step(15);
		Assert.False(screen.gameObject.activeSelf);
	}

	static pcDecorUnlocker Pickup(string inID, Vector3 inPos)
	{
		pcDecorUnlocker pickup = new GameObject("Pickup_" + inID).AddComponent<pcDecorUnlocker>();
		pickup.transform.position = inPos;
		// The trigger box together with PlayerEnterTrigger makes a Player-tagged collider entering
		// the box unlock the id.
		pickup.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		pickup._DecorID = inID;
		pickup._UnlockOn = pcDecorUnlocker.EUnlockOn.PlayerEnterTrigger;
		return pickup;
	}

	[Fact]
	public void WalkingIntoAPickupUnlocksItsDecorOnce()
	{
		Rigidbody body = null;
		pcDecorUnlocker hat = null, unknown = null, owned = null;
		Begin("pcBoot", () =>
		{
			Engine(Skin("Gold"));
			body = new GameObject("Player", typeof(BoxCollider)).AddComponent<Rigidbody>();
			body.tag = "Player";
			body.isKinematic = true;
			hat = Pickup("TopHat", new Vector3(5f, 0f, 0f));
			unknown = Pickup("Crown", new Vector3(9f, 0f, 0f));
			owned = Pickup("Cap", new Vector3(9f, 0f, 0f));
		});
		// The save is edited after Begin but before the first step, so the pickups' start-up check
		// already sees cap as owned.
		Save._UnlockedDecors.Add("cap");
		Stub.Step(2);
		Assert.False(unknown.gameObject.activeSelf);
		// Within two frames a pickup whose id matches no decor (Crown) hides itself, and so does
		// one already unlocked (cap). Only TopHat stays up.
		Assert.False(owned.gameObject.activeSelf);
		Assert.True(hat.gameObject.activeSelf);

		// Moving the kinematic body onto the TopHat pickup at x = 5 makes the colliders overlap
		// and fires the trigger.
		body.transform.position = new Vector3(5f, 0f, 0f);
		Stub.Step(2);
		Assert.Contains("tophat", Save._UnlockedDecors);
		Assert.False(hat.gameObject.activeSelf);
		Assert.True(Decor._myDecorUnlockScreen.gameObject.activeSelf);
	}

	[Fact]
	public void BulkUnlockTakesOneIdALine()
	{
		Begin("pcBoot", () =>
		{
			Engine(Skin("Gold"));
			// The ids are split one per line. CRLF and the leading space are trimmed away and the
			// ids are lower-cased, as the expected tophat and gold show.
			new GameObject("Debug").AddComponent<pcDecor_UnlockMultipleDecorsOnStart>()._DecorIDs = "TopHat\r\n gold";
		});
		Stub.Step();
		Assert.Equal(new[] { "tophat", "gold" }, Save._UnlockedDecors);
		Assert.Equal(1, Decor.GetUnlockedSkinsCount());
	}
}
