using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
public abstract class ItemBase : AppBase , IInteractable
{

	#region FIELDS

	private AudioSource audioSource; //to play a sound
	private Renderer shadowRenderer; //sprite renderer to remove fake shadow
	private Animator animator; //play an animation (mainly for the gems)

	private Rigidbody rigidBody; //the items rigidbody

	private List<IReactToItem> interfaces;

	[SerializeField] private int price; //how many coins the item is worth

	[SerializeField] private bool hideOnInteraction = true;

	#endregion

	#region PROPERTIES

	public int Price { get { return price; } }

	#endregion

	#region FUNCTIONS

	void Awake()
	{

		gameObject.tag = "Interactable";

		//cache references
		audioSource = GetComponent<AudioSource>();
		shadowRenderer = GetComponentInChildren<SpriteRenderer>();
		rigidBody = GetComponent<Rigidbody>();
		animator = GetComponentInChildren<Animator>();

		StartCoroutine(DisableGravity());

	}

	/// <summary>
	/// The list is created on first registration; the same listener added twice is notified twice.
	/// </summary>
	public void AddListenter(IReactToItem _interface) {

		if(interfaces == null) {
			interfaces = new List<IReactToItem>();
		}

		interfaces.Add(_interface);

	}

	//disable the rigidbody one it sleeps (most items fall a bit)
	IEnumerator DisableGravity() {
		// Items fall briefly after spawning; once physics settles the body goes kinematic so it
		// stays put.
		yield return new WaitUntil(() => rigidBody.IsSleeping());
		rigidBody.isKinematic = true;
	}

	//disable object after a short time
	IEnumerator DisableAfterTime()
	{
		yield return new WaitForSeconds(1);
		gameObject.SetActive(false);
	}

	public void OnInteracton(Player _player)
	{
		// Until the subclass says the player qualifies, nothing happens: no sound, no tag change,
		// no listeners.
		if (!ObtainPickupRequirement(_player))
		{
			return;
		}

		gameObject.tag = "Untagged"; //is already picked up

		if (audioSource != null)
		{
			audioSource.Play();
		}

		//disable shadow
		if (shadowRenderer != null)
		{
			shadowRenderer.enabled = false;
		}

		//disable all produre coroutines incase of doubletrigger
		StopAllCoroutines();
		// Stopping all coroutines also cancels a pending gravity disable, so the item only hides
		// one second after pickup.
		StartCoroutine(DisableAfterTime());

		//play animation
		if (animator != null)
		{
			animator.PlayInFixedTime("Item_Pickup");
		}

		// Listeners are notified before the subclass's OnPickup runs.
		if (interfaces != null) {
			for (int i = 0; i < interfaces.Count; i++) {
				interfaces[i].OnLooted();
			}
		}

		OnPickup(_player);

	}

	protected abstract void OnPickup(Player _player);

	public abstract bool ObtainPickupRequirement(Player _player);

	#endregion
}
