/*
 * Init shows the avatar for a tower id and remembers it; TowerButtonSelected passes that id to the
 * first TowersMenuController found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerButtonController : MonoBehaviour
{
    public TowerAvatarCollection avatarCollection;
    public Image towerAvatar;

    TowerId _id;

    public void Init(TowerId id)
    {
        this.towerAvatar.sprite = this.avatarCollection.GetSpriteForId(id);
        _id = id;
    }

    public void TowerButtonSelected()
    {
        FindObjectOfType<TowersMenuController>().TowerSelected(_id);
    }
}
