/*
 * Caches sprites built from downloaded textures, keyed by id, and notifies UpdateHandler
 * subscribers whenever an entry is added or replaced.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookImageDataStore 
{
    public delegate void ImageDictionaryEntryUpdated(string id);
    public event ImageDictionaryEntryUpdated UpdateHandler;

    private Dictionary<string, Sprite> pictureDictionary;

    public void AddImage(string id, Texture2D tex)
    {
        // The dictionary is created on the first AddImage, so GetImage has to handle it still
        // being null.
        if (pictureDictionary == null)
        {
            pictureDictionary = new Dictionary<string, Sprite>();
        }

        // Sprite.Create reads the pivot as normalized, so (0.5, 0.5) is the centre.
        pictureDictionary[id] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

        // This fires after the entry is stored, so a handler that calls GetImage(id) already gets
        // the new sprite.
        if (UpdateHandler != null)
        {
            UpdateHandler(id);
        }
    }

    public Sprite GetImage(string id)
    {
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
