using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Caches one sprite per id and raises UpdateHandler after every add, including when an id is
/// overwritten.
/// </summary>
public class FacebookImageDataStore 
{
    public delegate void ImageDictionaryEntryUpdated(string id);
    public event ImageDictionaryEntryUpdated UpdateHandler;

    private Dictionary<string, Sprite> pictureDictionary;

    public void AddImage(string id, Texture2D tex)
    {
        if (pictureDictionary == null)
        {
            pictureDictionary = new Dictionary<string, Sprite>();
        }

        // The pivot is passed as half the pixel size, e.g. (25, 25) for a 50x50 texture;
        // Sprite.Create reads pivot as normalized, so this is not a centre pivot.
        pictureDictionary[id] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width / 2, tex.height / 2));

        if (UpdateHandler != null)
        {
            UpdateHandler(id);
        }
    }

    public Sprite GetImage(string id)
    {
        // Returns null before the first AddImage or for an unknown id.
        if (pictureDictionary != null && pictureDictionary.ContainsKey(id))
        {
            return pictureDictionary[id];
        }
        else
        {
            return null;
        }
    }
}
