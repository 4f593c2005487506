/*
 * After a press on this object, Update moves it to follow the mouse in world space. Releasing
 * inside or outside the button ends the drag.
 */
using UnityEngine;

using MiteRa.CommonTools.Controllers;

public class DragAndDrop : AbstractButton
{
    bool isDragging = false;
    Vector3 dragOffset;

    protected override void Awake()
    {
        base.Awake();
        InputDown += OnButtonDown;
        InputUp += OnButtonUp;
        InputUpOutside += OnButtonUp;
    }

    void Update()
    {
        if (isDragging)
        {
            transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) + dragOffset;
        }
    }

    void OnButtonDown(AbstractButton sender, Vector2 position)
    {
        isDragging = true;
        // The offset is kept from the press, so the object does not jump its position to the
        // pointer.
        dragOffset = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void OnButtonUp(AbstractButton sender, Vector2 position)
    {
        isDragging = false;
    }
}
