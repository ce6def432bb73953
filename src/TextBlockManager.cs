/*
 * Shows text labels at world positions using pooled copies of a prefab, placed over each point
 * through the UI camera and canvas.
 */
using UnityEngine;
using Ex;

public class TextBlockManager : MonoBehaviourEx
{
    public GameObject textBlockPrefab;
    public GameObjectPool textBlockObjectPool;
    public RectTransform canvasRectTransform;
    public Camera uiCamera;

    private static TextBlockManager instance;

    public static TextBlockManager Instance
    {
        get
        {
            if (instance != null) { return instance; }
            instance = FindObjectOfType<TextBlockManager>();
            if (instance != null) { return instance; }
            // This lookup never creates a manager, so callers get null when none exists.
            return null;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void Show(string str, Vector3 pos)
    {
        // A clone without a TextBlock is still taken from the pool but left unchanged.
        var obj = textBlockObjectPool.InstantiateAtPool(textBlockPrefab);
        var textBlock = obj.GetComponent<TextBlock>();
        if (textBlock != null)
        {
            textBlock.text.text = str;
            RectTransformUtils.SetRectTransformToObject(textBlock.text.rectTransform, canvasRectTransform, uiCamera, pos);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
