using UnityEngine;
using UnityEngine.EventSystems;

namespace PC.CleaningUp
{
	/// <summary>
	/// Marks a piece of trash. It announces itself once when it appears, so the trash system can count the
	/// total, and Collect hides it and announces the pickup.
	/// </summary>
	public class pcTrash : MonoBehaviour
	{
		public interface ISpawned : IEventSystemHandler { void OnTrashSpawned(pcTrash inTrash); }
		public interface ICollected : IEventSystemHandler { void OnTrashCollected(pcTrash inTrash); }

		private bool _HasAnnouncedSpawn = false;

		/// <summary>
		/// Start runs after every Awake, where the trash system registers.
		/// </summary>
		void Start()
		{
			if (_HasAnnouncedSpawn)
				return;

			_HasAnnouncedSpawn = true;
			pcEventSystem.Execute<ISpawned>((handler, eventData) => handler.OnTrashSpawned(this));
		}

		public void Collect()
		{
			gameObject.SetActive(false);
			pcEventSystem.Execute<ICollected>((handler, eventData) => handler.OnTrashCollected(this));
		}
	}
}
