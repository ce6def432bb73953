/*
 * Keeps a UI rect over a world object each frame by projecting the object's position through the
 * UI camera; nothing moves until all four references are assigned.
 */
using UnityEngine;

public class RectTransformToObject : MonoBehaviour
{
    public RectTransform canvasRectTransform;
    public RectTransform rectTransform;
    public Camera uiCamera;
    public Transform followObject;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (canvasRectTransform != null && rectTransform != null && uiCamera != null && followObject != null)
        {
            Ex.RectTransformUtils.SetRectTransformToObject(rectTransform, canvasRectTransform, uiCamera, followObject);
        }
    }
}
