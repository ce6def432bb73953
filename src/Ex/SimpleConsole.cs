/*
 * On-screen debug console that appends text to a scrolled UI Text and mirrors every Unity log
 * message into it. Instance reuses the awakened or found console, otherwise instantiating a prefab
 * loaded from Resources. In non-debug builds the console disables itself before hiding the panel
 * or subscribing to logs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleConsole : Ex.MonoBehaviourEx
{
    public ScrollRect scrollRect;
    public Text textWidget;
    public GameObject panel;

    public bool writeLogMessage = true;

    private static SimpleConsole instance;
    public static SimpleConsole Instance
    {
        get
        {
            if (instance != null) { return instance; }
            instance = FindObjectOfType<SimpleConsole>();
            if (instance != null) { return instance; }

            instance = Ex.MonoBehaviourEx.InstantiateEx(Resources.Load("SimpleConsole") as GameObject).GetComponent<SimpleConsole>();

            return instance;
        }
    }

    public void Write(string str)
    {
        textWidget.text += str;
    }

    public void WriteLine(string str = null)
    {
        // Normalized position 0 is the bottom. If the view is within 0.1 of it, it snaps back to
        // the bottom after appending, so following stops once the user scrolls up.
        var prevEnd = scrollRect.verticalNormalizedPosition <= 0.1f;

        if(!string.IsNullOrEmpty(str))
        {
            textWidget.text += str;
        }

        textWidget.text += '\n';

        if(prevEnd)
        {
            scrollRect.verticalNormalizedPosition = 0f;
        }
    }

    public void OnShowButtonClick()
    {
        panel.SetActive(!panel.activeSelf);
    }

    void Awake()
    {
        instance = this;

        if(!Debug.isDebugBuild)
        {
            gameObject.SetActive(false);
            return;
        }

        panel.SetActive(false);

        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if(writeLogMessage)
            {
                WriteLine(condition);
            }
        };
    }
}
