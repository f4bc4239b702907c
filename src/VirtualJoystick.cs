/*
 * Turns drags on an on-screen joystick into a movement direction for GameManager's player in game.
 * OnDrag maps the pointer into the background rect, scales it onto the X-Z plane, caps its length
 * at 1 and moves the knob; FixedUpdate then passes that direction to Move while isClicked is set.
 * OnPointerEnter makes a pointer that slides onto the control count as a drag, and OnDeath clears
 * the direction, the knob, InGameUIManager's joystick state and the images.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerEnterHandler
{
    private PlayerController playerScript;

    public Image bgImg;
    public Image jsImg;

    public Color bgVisible;
    public Color joystickVisible;
    public Color invisible;

    public Vector3 InputDirection;
    public bool isClicked;

    void Start()
    {
        InputDirection = Vector3.zero;

        bgImg.color = invisible;
        jsImg.color = invisible;

        bgImg.raycastTarget = false;
        jsImg.raycastTarget = false;
    }

    private void FixedUpdate()
    {
        // The player is looked up lazily, so the step that finds it moves nothing.
        if(playerScript == null)
        {
            playerScript = GameManager.instance.playerInGame;
        }
        else
        {
            if (isClicked == true)
            {
                playerScript.Move(InputDirection);
            }
        }
    }

    public virtual void OnDrag(PointerEventData ped)
    {
        var pos = Vector2.zero;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(bgImg.rectTransform, ped.position, ped.pressEventCamera, out pos))
        {
            // The local point is divided by the rect size and then scaled by 1.75, so a local x of
            // 0.4 times the width gives 0.7; once the length passes 1 it is normalized.
            pos.x = pos.x / bgImg.rectTransform.sizeDelta.x;
            pos.y = pos.y / bgImg.rectTransform.sizeDelta.y;
            
            InputDirection = new Vector3(pos.x * 1.75f, 0, pos.y * 1.75f);
            InputDirection = InputDirection.magnitude > 1.0f ? InputDirection.normalized : InputDirection;            
           
            // The knob travels at most a 4.5th of the background size from the centre.
            jsImg.rectTransform.anchoredPosition = new Vector3(InputDirection.x * (bgImg.rectTransform.sizeDelta.x / 4.5f), InputDirection.z * (bgImg.rectTransform.sizeDelta.y / 4.5f));
        }

        isClicked = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        OnDeath();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        eventData.pointerDrag = gameObject;
        eventData.dragging = true;
    }

    public void OnDeath()
    {
        InputDirection = Vector3.zero;
        jsImg.rectTransform.anchoredPosition = Vector3.zero;

        // InGameUImanager
        InGameUIManager.instance.isClickedMoveJoystick = false;
        InGameUIManager.instance.moveJoystickLastPos = null;
        

        // Before FixedUpdate has found the player there is nothing to stop.
        if (playerScript != null)
        {
            playerScript.Move(Vector2.zero);
        }
                
        bgImg.color = invisible;
        jsImg.color = invisible;

        bgImg.raycastTarget = false;
        jsImg.raycastTarget = false;

        isClicked = false;
    }
}
