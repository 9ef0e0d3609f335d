/*
 * Offers two sprite lookups: a key-to-sprite map that Unity persists through the Sprites array,
 * and per-atlas name maps loaded from Resources in Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SpriteManager : SSingleton<SpriteManager>, ISerializationCallbackReceiver
{
    [Serializable]
    public class SpriteData
    {
        public string key;
        public Sprite sprite;

        public SpriteData(string key, Sprite sprite)
        {
            this.key = key;
            this.sprite = sprite;
        }
    }

    public SpriteData[] Sprites = new SpriteData[0];
    Dictionary<string, Sprite> dict = new Dictionary<string, Sprite>();

    public Sprite[] ListLine;
    public Sprite[] ShopRolls;
    public Sprite[] ShopGems;
    public Sprite[] ShopTop;
    public Sprite[] RankingBar;
    public Texture GuestPicture;

    public string[] Atlas;
    Dictionary<string, Dictionary<string, Sprite>> atlas = new Dictionary<string, Dictionary<string, Sprite>>();

    public Sprite this[string key]
    {
        get 
        {
            // Missing keys are logged and give null rather than throwing.
            if (!dict.ContainsKey(key))
            {
                Debug.LogError(key);
                return null;
            }
            return dict[key]; 
        }
    }

    void Awake()
    {
        for (int i = 0, max = Atlas.Length;  i < max; i++)
        {
            // Sprite names must be unique within one atlas and atlas paths unique in Atlas, since
            // Dictionary.Add throws on a repeat.
            Sprite[] sprites = Resources.LoadAll<Sprite>(Atlas[i]);
            Dictionary<string, Sprite> spritesByName = new Dictionary<string, Sprite>();
            for (int j = 0, jmax = sprites.Length; j < jmax; j++)
            {
                spritesByName.Add(sprites[j].name, sprites[j]);
            }
            atlas.Add(Atlas[i], spritesByName);
        }
    }

    public Sprite GetSpriteFromAtlas(string atlas,  string name)
    {
        // Unknown names give null, but an atlas path not listed in Atlas throws
        // KeyNotFoundException.
        if (!this.atlas[atlas].ContainsKey(name))
            return null;

        return this.atlas[atlas][name];
    }

    public void OnBeforeSerialize()
    {
        // Unity calls this before saving, copying the map into the serializable array.
        Sprites = new SpriteData[dict.Count];
        int index = 0;
        foreach (var pair in dict)
        {
            Sprites[index++] = new SpriteData(pair.Key, pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        dict.Clear();

        for (int i = 0; i < Sprites.Length; i++)
        {
            // Empty or repeated keys are renamed to key plus their array position, e.g. two
            // entries named coin at 0 and 1 become coin and key1.
            if (string.IsNullOrEmpty(Sprites[i].key) || dict.ContainsKey(Sprites[i].key))
                Sprites[i].key = string.Format("key{0}", i);
            dict.Add(Sprites[i].key, Sprites[i].sprite);
        }
    }
}
