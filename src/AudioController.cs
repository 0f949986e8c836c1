using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Receives FireTrigger on the GameManager object. A trigger is "Name[/Action[/n]][/delay]", several
/// joined by "//": "Buttons", "Music/Combat/Stop", "CorrectAnswer/SetTo/3", "VSScreen/0.5" (the delay
/// as float.ToString writes it in the current culture).
/// Names under "Music/" are music: looping, one at a time, silent while music is off. Other names
/// are effects, silent while sound effects are off. Each name gets its own AudioSource on first use.
/// </summary>
public class AudioController : MonoBehaviour
{
	/// <summary>
	/// A sound with numbered clips "Name/1".."Name/length", stepped through when Linear.
	/// </summary>
	[Serializable]
	public class Sequence
	{
		public string name;
		public AudioSequenceType type;
		public int length;
	}

	public List<Sequence> sequences = new List<Sequence> {
		new Sequence { name = "CorrectAnswer", type = AudioSequenceType.Linear, length = 5 }
	};

	/// <summary>
	/// The music playing now, null when none.
	/// </summary>
	public string CurrentMusic { get; private set; }

	private const string MUSIC = "Music/";
	// The music last asked for; it starts again when music is switched back on.
	private string requestedMusic;
	private readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
	private readonly Dictionary<string, int> steps = new Dictionary<string, int>();

	void OnEnable() { PlayerPrefsWrapper.toggleMusicEvent += OnToggleMusic; }
	void OnDisable() { PlayerPrefsWrapper.toggleMusicEvent -= OnToggleMusic; }

	public void FireTrigger(string trigger)
	{
		foreach (string part in trigger.Split(new[] { "//" }, StringSplitOptions.RemoveEmptyEntries))
		{
			var name = new List<string>();
			var action = AudioActionType.Play;
			int arg = 0;
			float delay = 0f;
			string[] words = part.Split('/');
			for (int i = 0; i < words.Length; i++)
			{
				float number;
				AudioActionType word;
				if (float.TryParse(words[i], NumberStyles.Float, CultureInfo.CurrentCulture, out number)) delay = number;
				else if (Enum.TryParse(words[i], out word))
				{
					action = word;
					if (action == AudioActionType.SetTo && i + 1 < words.Length) int.TryParse(words[++i], out arg);
				}
				else name.Add(words[i]);
			}
			string sound = string.Join("/", name);
			if (delay > 0f) Wait.Run(delay, () => Run(sound, action, arg));
			else Run(sound, action, arg);
		}
	}

	private void Run(string sound, AudioActionType action, int arg)
	{
		AudioSource source;
		sources.TryGetValue(sound, out source);
		switch (action)
		{
			case AudioActionType.Play:
				Play(sound);
				break;
			case AudioActionType.Stop:
				if (source != null) source.Stop();
				if (sound == requestedMusic) requestedMusic = null;
				if (sound == CurrentMusic) CurrentMusic = null;
				break;
			case AudioActionType.Reset:
				steps[sound] = 0;
				break;
			case AudioActionType.SetTo:
				steps[sound] = arg;
				break;
		}
	}

	private void Play(string sound)
	{
		bool music = sound.StartsWith(MUSIC);
		if (music)
		{
			requestedMusic = sound;
			if (!PlayerPrefsWrapper.MusicEnabled || sound == CurrentMusic) return;
			if (CurrentMusic != null) sources[CurrentMusic].Stop();
			CurrentMusic = sound;
		}
		else if (!PlayerPrefsWrapper.SoundFXEnabled)
		{
			return;
		}
		AudioSource source;
		if (!sources.TryGetValue(sound, out source))
		{
			source = gameObject.AddComponent<AudioSource>();
			sources[sound] = source;
		}
		source.loop = music;
		source.clip = Resources.Load<AudioClip>(ClipName(sound));
		source.Play();
	}

	/// <summary>
	/// A Linear sequence plays its next step; any other sound its own clip.
	/// </summary>
	private string ClipName(string sound)
	{
		Sequence sequence = sequences.Find(s => s.name == sound);
		if (sequence == null || sequence.type != AudioSequenceType.Linear) return sound;
		int step;
		steps.TryGetValue(sound, out step);
		step = Math.Min(step, sequence.length - 1);
		steps[sound] = step + 1;
		return sound + "/" + (step + 1);
	}

	private void OnToggleMusic(bool enabled)
	{
		if (!enabled && CurrentMusic != null)
		{
			sources[CurrentMusic].Stop();
			CurrentMusic = null;
		}
		else if (enabled && requestedMusic != null)
		{
			Play(requestedMusic);
		}
	}
}
