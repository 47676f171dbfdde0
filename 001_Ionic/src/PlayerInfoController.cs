/*
 * Holds one player entry's UI widgets and, through ShowMapPreview, opens the map preview screen
 * for that player after pushing it onto the menu stack.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfoController : MonoBehaviour
{
   public TextMeshProUGUI playerName;
   public TextMeshProUGUI playerWave;
   public TextMeshProUGUI playerRank;
   public Text name2;
   public  string playerID;
   public Image playerImage;
   public Image boxImage;
   public Sprite otherBox;
   public Sprite ownBox;

    private void Start()
    {
        
    }

    private void Update() {}

    public void ShowMapPreview()
    {
        GameFlow gameFlow = FindObjectOfType<GameFlow>();
        MenuManager menuManager = FindObjectOfType<MenuManager>();
        
        menuManager.Push(gameFlow.mapPreview, false);
        // The preview receives the scene's grid model with this entry's ID and the shown name2 and
        // wave strings, so those fields must be filled before this runs.
        gameFlow.mapPreview.GetComponent<MapPreviewController>().LoadMap(FindObjectOfType<Grid>().gridModel,playerID,name2.text,playerWave.text);

    }
}
