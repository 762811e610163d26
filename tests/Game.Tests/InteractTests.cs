// Area 8: interactables, notes and item inventory, on a level built as its scene holds them (helpers in ToolsTests).
using System.Linq;
using PC.Inventory;
using UnityEngine;
using Xunit;
using static ToolsTests;

/// <summary>
/// Each test builds its objects in the callback given to Level, then advances frames with Step and
/// asserts on the resulting state. Interactions are fired either through the player's interactor
/// and input, or by calling TriggerInteraction and TriggerLongInteraction directly.
/// </summary>
public class InteractTests : EngineTest
{
	/// <summary>A player with interactor, inventory, floating text and animator, next to a station at inPos.</summary>
	static (GameObject, pcInteractable) Station(Vector3 inPos)
	{
		GameObject player = NewPlayer();
		player.AddComponent<Rigidbody>().isKinematic = true;
		player.AddComponent<pcItemInventory>();
		Add<pcPlayer_FloatingText>(player)._TextPrefab = Child<TMPro.TextMeshPro>(player.transform, "Text").gameObject;
		// The first test reads the Interact_Press and Interact_Pickup bools from the animator that
		// GetComponentInChildren finds, which is this Mesh child.
		Child<Animator>(player.transform, "Mesh");
		// The marker is the object the interactor moves onto the highlighted station. It is
		// expected to go inactive once nothing is in range.
		Add<pcPlayer_Interactor>(player)._InteractHighlight_Object = new GameObject("Marker");
		return (player, NewStation(inPos));
	}

	/// <summary>
	/// Each station gets a small collider, a Glow object as its highlight indicator and a Probe.
	/// The tests read the Probe back through its string form, for example "Short", "Long" or "Short
	/// Long", to see which interactions reached the station.
	/// </summary>
	static pcInteractable NewStation(Vector3 inPos)
	{
		pcInteractable station = Child<pcInteractable>(null, "Station", inPos);
		station.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
		station._PlayerHighlightEnableGO = new GameObject("Glow");
		station.gameObject.AddComponent<Probe>();
		return station;
	}

	/// <summary>
	/// Joins the texts of every active TextMeshPro under the player with "|", so two pop-ups read
	/// "A|B". Inactive children are skipped because GetComponentsInChildren is called without
	/// includeInactive.
	/// </summary>
	static string Said(GameObject inPlayer) => string.Join("|", inPlayer.GetComponentsInChildren<TMPro.TextMeshPro>().Select(t => t.text));
	/// <summary>
	/// The weight defaults to 1. The inventory test gives wood a weight of 2, so two held wood
	/// items weigh 4.
	/// </summary>
	static pcItem_Definition_Base Item(string inName, float inWeight = 1f)
	{
		pcItem_Definition_Resource def = ScriptableObject.CreateInstance<pcItem_Definition_Resource>();
		def._DisplayName = inName;
		def._Weight = inWeight;
		return def;
	}

	[Fact]
	public void InteractorHighlightsTheNearestStationAndTriggersShortAndLongInteractions()
	{
		(GameObject player, pcInteractable near, pcInteractable far) = Level(() =>
		{
			(GameObject p, pcInteractable n) = Station(V(0.3f, 0f, 0f));
			// The second station is 0.45 from the origin along z, while the first is 0.3 along x.
			// The first is expected to be highlighted while both are active.
			return (p, n, NewStation(V(0f, 0f, -0.45f)));
		});
		// Only the far station uses the Pickup animation, so its long interaction is what sets
		// Interact_Pickup.
		far._PlayerInteractAnim = pcInteractable.EPlayerInteractAnim.Pickup;
		pcPlayer_Interactor interactor = player.GetComponent<pcPlayer_Interactor>();
		Animator animator = player.GetComponentInChildren<Animator>();
		// One frame lets the interactor choose its highlight before anything is asserted.
		Step();
		Assert.Same(near, interactor.HighlightedInteractable);
		Assert.True(near._PlayerHighlightEnableGO.activeSelf && !far._PlayerHighlightEnableGO.activeSelf);
		Assert.Equal(near.transform.position, interactor._InteractHighlight_Object.transform.position);

		// A single press gives a short interaction on the highlighted station and sets
		// Interact_Press.
		Press("Action");
		Assert.Equal("Short", $"{near.GetComponent<Probe>()}");
		Assert.True(animator.GetBool("Interact_Press"));
		// With the near station inactive, the far one is left as the only candidate, so the
		// highlight moves to it while Action is held.
		near.gameObject.SetActive(false);
		Hold(true, "Action");
		// Holding for 70 frames makes it a long interaction. The far Probe then reads only "Long",
		// with no short interaction before it.
		Step(70);
		Assert.Same(far, interactor.HighlightedInteractable);
		Assert.Equal("Long", $"{far.GetComponent<Probe>()}");
		Assert.True(animator.GetBool("Interact_Pickup"));
		// Releasing after a long interaction must not add a short one, so the Probe still reads
		// "Long" afterwards.
		Hold(false, "Action");
		Step();
		Assert.Equal("Long", $"{far.GetComponent<Probe>()}");
		// Moving the station to (5,5,5) takes it out of range. That clears the highlight and hides
		// both the marker and the glow.
		far.transform.position = Vector3.one * 5f;
		Step();
		Assert.Null(interactor.HighlightedInteractable);
		Assert.False(interactor._InteractHighlight_Object.activeSelf || far._PlayerHighlightEnableGO.activeSelf);
	}

	[Fact]
	public void InteractableRunsItsEnabledActionsThatShowOrHideObjectsAndTellsListeners()
	{
		(GameObject player, pcInteractable station) = Level(() => Station(Vector3.one * 5f));
		// Expected after the first frame: Shown off (hidden on awake by default), Kept on
		// (_DisableObjectsOnAwake is false), Off off, and Hidden still on.
		GameObject[] objects = { new GameObject("Shown"), new GameObject("Kept"), new GameObject("Off"), new GameObject("Hidden") };
		Stub.Build(() =>
		{
			pcInteractable_Action_EnableGameObject shown = station.gameObject.AddComponent<pcInteractable_Action_EnableGameObject>();
			shown._Objects = new[] { objects[0] };
			shown._DisableActionAfterInteract = true;
			pcInteractable_Action_EnableGameObject kept = station.gameObject.AddComponent<pcInteractable_Action_EnableGameObject>();
			kept._Objects = new[] { objects[1] };
			kept._DisableObjectsOnAwake = false;
			station.gameObject.AddComponent<pcInteractable_Action_EnableGameObject>()._Objects = new[] { objects[2] };
			station.gameObject.AddComponent<pcInteractable_Action_GameObjectSetActive>()._Objects = new[] { objects[3] };
		});
		// GetComponents returns the actions in the order they were added, so index 2 is the action
		// holding objects[2]. Disabled, it neither reveals that object on interaction nor changes
		// it later.
		station.GetComponents<pcInteractable_Action_Base>()[2].enabled = false;
		// With _SetActive false, this action hides objects[3] when the station is interacted with,
		// not on awake.
		station.GetComponent<pcInteractable_Action_GameObjectSetActive>()._SetActive = false;
		// The listener's string is compared with the Probe's below, so both must log the same
		// "Short Long" sequence.
		Events events = new Events();
		Step();
		Assert.Equal(new[] { false, true, false, true }, objects.Select(o => o.activeSelf));
		// The highlight is entered directly, without any interactor, which also turns on the
		// station's glow object.
		station.EnterPlayerHighlight();
		Assert.True(station.IsPlayerHighlighted && station._PlayerHighlightEnableGO.activeSelf);
		station.TriggerInteraction(player);
		// Shown is revealed, Kept stays on, Off is untouched because its action is disabled, and
		// Hidden is switched off.
		Assert.Equal(new[] { true, true, false, false }, objects.Select(o => o.activeSelf));
		// GetComponent returns the first action, which is Shown. Its _DisableActionAfterInteract
		// turns it off after a single use.
		Assert.False(station.GetComponent<pcInteractable_Action_Base>().enabled);
		Assert.True(Playing(station._InteractStartSFX));
		station.TriggerLongInteraction(player);
		Assert.True($"{station.GetComponent<Probe>()}" == "Short Long" && $"{events}" == "Short Long");

		// Index 1 is the Kept action. Its _DeactivateObjectAfterInteract makes the next
		// interaction switch off the station itself along with its glow.
		station.GetComponents<pcInteractable_Action_Base>()[1]._DeactivateObjectAfterInteract = true;
		station.TriggerInteraction(player);
		Assert.False(station.gameObject.activeSelf || station._PlayerHighlightEnableGO.activeSelf);
	}

	[Fact]
	public void GiveItemActionsFillTheInteractorsInventoryAndSayWhatWasPickedUp()
	{
		pcItem_Definition_Base key = Item("Key"), torch = Item("Torch");
		(GameObject player, pcInteractable shelf) = Level(() => Station(Vector3.one * 5f), "pcDungeon");
		// The chest is built outside the Level callback at (-5,-5,-5) and holds its own inventory,
		// stocked torch first and key second.
		pcInteractable chest = NewStation(Vector3.one * -5f);
		chest.name = "Chest";
		pcItemInventory inventory = player.GetComponent<pcItemInventory>(), stock = chest.gameObject.AddComponent<pcItemInventory>();
		stock.AddItemFromDefinition(torch);
		stock.AddItemFromDefinition(key);
		// The inventory action hands the chest's whole stock to whoever interacts with it.
		Add<pcInteractable_Action_Inventory>(chest.gameObject);
		pcInteractable_Action_GiveInventoryItem give = Add<pcInteractable_Action_GiveInventoryItem>(shelf.gameObject);
		give._Items.Add(new pcInteractable_Action_GiveInventoryItem.CItemInfo { _Definition = key, _Count = 2 });
		give._Items.Add(new pcInteractable_Action_GiveInventoryItem.CItemInfo { _Definition = torch });
		give._DisableActionAfterInteract = true;
		Step();
		// The shelf has no inventory, so the chest logs an error naming both objects and hands
		// nothing over.
		chest.TriggerInteraction(shelf.gameObject);
		Assert.Contains("Chest: Interacting Object doesn't have an inventory: Station", Log);
		// The key entry has count 2 and the torch entry defaults to 1, giving three items at full
		// durability. The pop-up names each definition once: "Picked Up: Key, Torch".
		shelf.TriggerInteraction(player);
		Assert.Equal(2, inventory.GetCountOfItemsOfDefinition(key));
		Assert.Equal(1, inventory.GetCountOfItemsOfDefinition(torch));
		Assert.All(inventory._Inventory._Items, i => Assert.Equal(1f, i._Durability));
		Assert.Equal("Picked Up: Key, Torch", Said(player));
		Assert.False(give.enabled);

		// The chest moves its two items over, 3 + 2 = 5, and empties its stock. The second pop-up
		// lists the items in stock order, torch before key.
		chest.TriggerInteraction(player);
		Assert.Equal(5, inventory._Inventory._Items.Count);
		Assert.Empty(stock._Inventory._Items);
		Assert.Equal("Picked Up: Key, Torch|Picked Up: Torch, Key", Said(player));
	}

	[Fact]
	public void TransmutatorTradesRequiredItemsOnlyWhenAllAreHeld()
	{
		pcItem_Definition_Base wood = Item("Wood"), metal = Item("Metal"), plank = Item("Plank");
		(GameObject player, pcInteractable bench) = Level(() => Station(Vector3.one * 5f), "pcDungeon");
		pcInteractable_Action_ItemTransmutator craft = Add<pcInteractable_Action_ItemTransmutator>(bench.gameObject);
		// The recipe needs 2 wood and 1 metal (count defaults to 1) and creates 3 planks.
		craft._RequiredItems.Add(new pcInteractable_Action_ItemTransmutator.CItemInfo { _ItemDefinition = wood, _Count = 2 });
		craft._RequiredItems.Add(new pcInteractable_Action_ItemTransmutator.CItemInfo { _ItemDefinition = metal });
		craft._CreatedItem = new pcInteractable_Action_ItemTransmutator.CItemInfo { _ItemDefinition = plank, _Count = 3 };
		pcItemInventory inventory = player.GetComponent<pcItemInventory>();
		inventory.AddItemFromDefinition(wood);
		inventory.AddItemFromDefinition(metal);
		Step();
		// Holding 1 wood and 1 metal falls short, so the attempt fails, plays the failure sound
		// and consumes nothing: both items remain.
		bench.TriggerInteraction(player);
		Assert.Equal("Failure", Said(player));
		Assert.True(Playing(craft._FailureSFX));
		Assert.Equal(2, inventory._Inventory._Items.Count);

		// Holding 3 wood and 1 metal now meets the recipe. Trading 2 wood and the metal leaves 1
		// wood plus 3 planks, in the order the assert lists.
		inventory.AddItemFromDefinition(wood);
		inventory.AddItemFromDefinition(wood);
		Step();
		bench.TriggerInteraction(player);
		Assert.Equal("Failure|Success", Said(player));
		Assert.True(Playing(craft._SuccessSFX));
		Assert.Equal(new[] { "Wood", "Plank", "Plank", "Plank" }, inventory._Inventory._Items.Select(i => i._Definition._DisplayName));
	}

	[Fact]
	public void NotesOpenOnInteractOrFirstWalkInAndCloseWhenThePlayerWalksAway()
	{
		(GameObject player, pcInteractable board) = Level(() =>
		{
			(GameObject p, pcInteractable b) = Station(V(0f, 0f, 5f));
			Add<pcInteractable_Action_ShowNote>(b.gameObject)._NoteObject = new GameObject("Note");
			Add<pcInteractable_Action_ShowInworldNote_Old>(b.gameObject)._NoteObject = new GameObject("OldNote");
			// The zone has the default BoxCollider size of 1, so it spans z 2.5 to 3.5 around its
			// centre at z 3.
			Child<BoxCollider>(null, "Zone", V(0f, 0f, 3f)).isTrigger = true;
			return (p, b);
		});
		pcInteractable_Action_ShowNote note = board.GetComponent<pcInteractable_Action_ShowNote>();
		GameObject old = board.GetComponent<pcInteractable_Action_ShowInworldNote_Old>()._NoteObject;
		// The trigger note is attached after the level is built and points at the board's ShowNote
		// action.
		Add<pcInteractable_TriggerNote>(GameObject.Find("Zone"))._Note = note;
		// Moves the player to (0, inY, inZ) and runs two frames so trigger and distance checks can
		// react.
		void WalkTo(float inY, float inZ) { player.transform.position = V(0f, inY, inZ); Step(2); }
		Step();
		Assert.False(note._NoteObject.activeSelf || old.activeSelf);
		WalkTo(0f, 3f);
		Assert.True(note._NoteObject.activeSelf && Playing(note._ShowSFX));
		// The note stays open although the player is 10 units up, because along z the player is
		// only 2 from the board at z 5.
		WalkTo(10f, 7f);
		Assert.True(note._NoteObject.activeSelf);
		// At z 1.9 the player is 3.1 from the board along z, and the note closes.
		WalkTo(0f, 1.9f);
		Assert.False(note._NoteObject.activeSelf);
		// Walking back into the zone does not reopen the note; only the first walk-in opens it.
		WalkTo(0f, 3f);
		Assert.False(note._NoteObject.activeSelf);

		// Interacting opens both the new and the old note, and interacting again closes both.
		board.TriggerInteraction(player);
		Assert.True(note._NoteObject.activeSelf && old.activeSelf);
		board.TriggerInteraction(player);
		Assert.False(note._NoteObject.activeSelf || old.activeSelf);
	}

	[Fact]
	public void ItemInventoryCountsWeighsAndRemovesByDefinition()
	{
		pcItem_Definition_Base wood = Item("Wood", 2f), nail = Item("Nail");
		pcItemInventory inventory = Level(() => Child<pcItemInventory>(null, "Crate"));
		// Three wood plus one duplicate gives 4. Removing 2 leaves 2, weighing 2 × 2 = 4.
		for (int i = 0; i < 3; i++) inventory.AddItemFromDefinition(wood);
		inventory.AddItemDuplicated(inventory.GetItemOfDefinition(wood));
		inventory.RemoveItemsOfDefinition(wood, 2);
		Assert.Equal(2, inventory.GetCountOfItemsOfDefinition(wood));
		Assert.Equal(4f, inventory._Inventory.GetTotalItemsWeight());
		Assert.False(inventory.HasItemOfDefinition(nail));

		// A count of 0 only logs a warning. Removing a nail instance that was never added logs
		// "Can't remove Item". Both leave the 2 wood in place.
		inventory.RemoveItemsOfDefinition(wood, 0);
		inventory.RemoveItem(new CItemInstance { _Definition = nail });
		Assert.Contains("Inventory Calling RemoveItemsOfDefinition with inCount <= 0. Value is 0", Log);
		Assert.Contains(Log, l => l.StartsWith("Inventory: Can't remove Item"));
		Assert.Equal(2, inventory._Inventory._Items.Count);
		// Asking for 5 when only 2 are held removes all of them, so no wood item is found
		// afterwards.
		inventory.RemoveItemsOfDefinition(wood, 5);
		Assert.Null(inventory.GetItemOfDefinition(wood));
	}
}
