/*
 * Drives an on-screen notification feed. Callers queue HUDNotification items through the
 * AddMessage overloads. Update takes at most one item per msgDelay, shifts each slot's text, icon
 * and lifetime down one place, and writes the new item into slot 0. Every slot's lifetime counts
 * down each frame and the slot is cleared at zero, so an entry vanishes 10 seconds after it first
 * appears. instance and the queue are set in Start, so callers must wait until Start has run.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class HUDNotificationSlot : MonoBehaviour
{
	public TextMeshProUGUI text;
	public Image icon;
	public RectTransform imageRect;

	/// <summary>
	/// lifeTime is not reset here, so a cleared slot keeps counting below zero and is cleared again
	/// every frame until a message moves into it.
	/// </summary>
	public void Clear()
	{
		text.text = "";
		icon.enabled = false;
		imageRect.localScale = Vector3.one;
	}

	/// <summary>
	/// The icon tint is replaced by white with the given alpha, while the text keeps its own RGB
	/// and only its alpha changes.
	/// </summary>
	public void SetTransparency(float transparency)
	{
		Color col = Color.white;
		col.a = transparency;
		icon.color = col;

		col = text.color;
		col.a = transparency;
		text.color = col;
	}

	public float lifeTime;
}

[System.Serializable]
public class HUDNotification
{
	public string message;
	public Sprite icon;
	public AudioClip clip;
	public float volume;
	public float delay;
	public Color color;

	/// <summary>
	/// delay defaults to 0 and color to white; the AddMessage overloads that take a positive flag
	/// overwrite color.
	/// </summary>
	public HUDNotification(string label, Sprite image, AudioClip c, float v)
	{
		message = label;
		icon = image;
		clip = c;
		volume = v;
		delay = 0f;
		color = Color.white;
	}
}

public class HUDNotifications : MonoBehaviour {

	AudioSourceBank sources;
	public AudioClip positiveMessage;
	public AudioClip negativeMessage;
	public Color positiveColor;
	public Color negativeColor;

	public static HUDNotifications instance;
	public HUDNotificationSlot[] slots;

	Queue<HUDNotification> messages;

	// Use this for initialization
	void Start () {
		instance = this;
		for (int i = 0; i < slots.Length; i++)
		{
			slots[i].Clear ();
			// Alpha falls off by position. With 4 slots the alphas are 1, 0.75, 0.5 and 0.25, so
			// older entries look fainter.
			float l = 1f - ((float)i / (float)slots.Length);
			slots [i].SetTransparency(l);
		}
		messages = new Queue<HUDNotification> ();		
		sources = new AudioSourceBank (gameObject, false, 20);
	}
	
	HUDNotification currentMessage;
	float timeSinceMsg;
	float msgDelay = 0.4f;
	// Update is called once per frame
	void Update () {

		timeSinceMsg += Time.deltaTime;
		// At most one message is taken every 0.4 s, so a burst of 5 takes about 2 s to appear.
		if (messages.Count > 0 && timeSinceMsg > msgDelay)
		{
			// Move everything down
			// Push all one down
			for (int i = slots.Length-1; i > 0; i--)
			{
				slots [i].text.text = slots [i - 1].text.text;
				slots [i].icon.sprite = slots [i-1].icon.sprite;
				slots [i].icon.enabled = slots [i-1].icon.enabled;
				slots [i].lifeTime = slots [i - 1].lifeTime;
			}

			HUDNotification msg = messages.Dequeue ();
			timeSinceMsg = 0f;
			slots [0].text.text = msg.message;
			slots [0].icon.sprite = msg.icon;
			slots [0].icon.enabled = msg.icon != null;
			slots [0].lifeTime = 10f;

			// AddMessagePlayClipNow queues a null clip, so its sound is not played a second time
			// here.
			if (msg.clip != null)
				sources.PlayOneShot (msg.clip, msg.volume);
		}

		// Expiry runs every frame, whether or not the queue is empty.
		for (int i = 0; i < slots.Length; i++)
		{
			slots [i].lifeTime -= Time.deltaTime;
			if (slots [i].lifeTime <= 0f)
			{
				slots [i].Clear ();
			}
		}

	}

	public HUDNotification AddMessage(string label, AudioClip clip, float volume)
	{
		HUDNotification n = new HUDNotification (label, null, clip, volume);
		messages.Enqueue (n);
		return n;
	}

	public HUDNotification AddMessage(string label, bool positive)
	{
		AudioClip c;
		if (positive)
			c = positiveMessage;
		else
			c = negativeMessage;
		HUDNotification n = new HUDNotification (label, null, c, 0.5f);
		n.color = positive ? positiveColor : negativeColor;
		messages.Enqueue (n);
		return n;
	}

	public HUDNotification AddMessage(string label, Sprite icon, bool positive)
	{
		AudioClip c;
		if (positive)
			c = positiveMessage;
		else
			c = negativeMessage;
		HUDNotification n = new HUDNotification (label, icon, c, 0.5f);
		n.color = positive ? positiveColor : negativeColor;
		messages.Enqueue (n);
		return n;
	}

	public HUDNotification AddMessage(string label, Sprite icon, AudioClip clip, float volume, bool positive)
	{
		HUDNotification n = new HUDNotification (label, icon, clip, volume);
		n.color = positive ? positiveColor : negativeColor;
		messages.Enqueue (n);
		return n;
	}

	/// <summary>
	/// The clip plays at once, and the queued copy carries no clip, so Update stays silent when
	/// showing it.
	/// </summary>
	public HUDNotification AddMessagePlayClipNow(string label, Sprite icon, AudioClip clip, float volume)
	{
		sources.PlayOneShot (clip, volume);
		HUDNotification n = new HUDNotification (label, icon, null, 0f);
		messages.Enqueue (n);
		return n;
	}

	public void JustPlayClip(AudioClip clip, float volume)
	{
		sources.PlayOneShot (clip, volume);
	}
}
