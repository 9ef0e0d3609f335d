/*
 * Plays sound effects by string key and controls mute and vibration. Playback and mute both go
 * through NGUITools, and mute works by setting its sound volume. Clips are looked up in a
 * Dictionary at runtime. The Sound array mirrors that Dictionary: OnBeforeSerialize rebuilds the
 * array from it, and OnAfterDeserialize rebuilds it from the array.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// SFX 사운드 관리자 클래스
/// </summary>
public class SoundManager : SSingleton<SoundManager>, ISerializationCallbackReceiver
{
    /// <summary>
    /// 시리얼라이즈용 타입
    /// </summary>
	[System.Serializable]
	public class SoundData
	{
		public string key;
		public AudioClip sound;
		
		public SoundData(string key, AudioClip sound)
		{
			this.key = key;
			this.sound = sound;
		}
	}
	
	public SoundData[] Sound = new SoundData[0];

    private Dictionary<string, AudioClip> dict = new Dictionary<string, AudioClip>();

    public AudioClip this[string key]
    {
        get
        {
            // Returns null for an unknown key, whereas Play indexes dict directly.
            if (!dict.ContainsKey(key)) return null;

            return dict[key];
        }
    }

    /// <summary>
    /// 소리 켜기/끄기
    /// </summary>
    public bool Mute
    {
        set
        {
            // Unmuting always restores volume 1, not any earlier level.
            NGUITools.soundVolume = (value) ? 0 : 1;
        }
        get
        {
            return NGUITools.soundVolume == 0;
        }
    }

    /// <summary>
    /// Starts false, and nothing here saves it.
    /// </summary>
    public bool Vibration { set; get; }
	
    /// <summary>
    /// 재생
    /// </summary>
    /// <param name="name"></param>
	public void Play(string name)
	{
        NGUITools.PlaySound(dict[name]);
	}

    public void Play(string key, int start, int end)
    {
        // The upper bound of int Random.Range is exclusive. For example, ("hit{0}", 1, 4) plays
        // hit1, hit2 or hit3.
        Play(string.Format(key, Random.Range(start, end)));
    }
	
    /// <summary>
    /// 진동
    /// </summary>
    public void Vibrate()
    {
        if(Vibration)
        {
            Handheld.Vibrate();
        }
    }

    /// <summary>
    /// 시리얼라이즈 콜백
    /// </summary>
    public void OnBeforeSerialize()
    {
        Sound = new SoundData[dict.Count];
        int i = 0;
        foreach (KeyValuePair<string, AudioClip> data in dict)
        {
            // The array takes the dictionary's enumeration order.
            Sound[i++] = new SoundData(data.Key, data.Value);
        }
    }
    
    /// <summary>
    /// 시리얼라이즈 콜백
    /// </summary>
    public void OnAfterDeserialize()
    {
        dict.Clear();

        for (int i = 0; i < Sound.Length; i++)
        {
            // Empty or repeated keys are renamed so that Add does not throw. For example, a second
            // "hit" at index 3 becomes "key3".
            if (string.IsNullOrEmpty(Sound[i].key) || dict.ContainsKey(Sound[i].key))
            {
                Sound[i].key = string.Format("key{0}", i);
            }

            dict.Add(Sound[i].key, Sound[i].sound);
        }
    }
}
