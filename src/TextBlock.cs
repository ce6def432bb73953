/*
 * Holds the Text that TextBlockManager fills and positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBlock : Ex.MonoBehaviourEx
{
    public Text text;

    void Start()
    {
    }

    void Update()
    {
    }
}
