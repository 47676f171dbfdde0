/*
 * Moves a highlight image behind the tab button that was last clicked. Start hooks every listed
 * button to MoveMarkerTo and places the marker on towersButton first. Update eases position and
 * size toward the target with a Lerp factor of markerMoveSpeed × deltaTime. The marker closes in
 * fast, then slows, and keeps easing because markerMoving is never cleared.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HudController : MonoBehaviour
{
    [SerializeField] public Image selectedBackground;
    [SerializeField] public List<Button> buttons;
    [SerializeField] public float markerMoveSpeed;

    private Vector3 targetPos;
    private Vector2 targetSize;
    public Button towersButton;

    private bool markerMoving = false;

    // Use this for initialization
    void Start()
    {
        buttons.ForEach((Button b) =>
        {
            Button capture = b;
            b.onClick.AddListener(delegate { MoveMarkerTo(capture); });
        });
        
        MoveMarkerTo(towersButton);
    }

    // Update is called once per frame
    void Update()
    {
        if (markerMoving)
        {
            selectedBackground.transform.position = Vector3.Lerp(selectedBackground.transform.position, targetPos,
                markerMoveSpeed * Time.deltaTime);

            selectedBackground.GetComponent<RectTransform>().sizeDelta = Vector2.Lerp(
                selectedBackground.GetComponent<RectTransform>().sizeDelta, targetSize, markerMoveSpeed * Time.deltaTime);
        }
    }

    public void MoveMarkerTo(Button b)
    {
        // The target is a snapshot taken at click time; if the button moves afterwards, the marker
        // does not follow until it is clicked again.
        targetPos = b.gameObject.transform.position;
        targetSize = b.GetComponent<RectTransform>().sizeDelta;
        markerMoving = true;
    }

    /// <summary>
    /// Affects only buttons in the list. EnableTowerButton re-enables just towersButton, leaving
    /// the others disabled.
    /// </summary>
    public void DisableButtons()
    {
        buttons.ForEach((Button b) => { b.interactable = false;});
    }
    public void EnableButtons()
    {
        buttons.ForEach((Button b) => { b.interactable = true;});
    }
    
    public void EnableTowerButton()
    {
        towersButton.interactable = true;

    }
}
