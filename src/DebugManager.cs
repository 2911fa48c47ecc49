/*
 * Mirrors each Unity log message into a UI text, and lets Z toggle that console and L clear it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour
{
    private static DebugManager _instance;

    public Text ConsoleLog;

    public static DebugManager Instance
    {
        get { return _instance;}
    }

    void Awake()
    {
        _instance = this;
        // Only the message is appended, not the stack trace or type, and the text grows until
        // cleared.
        Application.logMessageReceived += (condition, stackTrace, type) => ConsoleLog.text += condition + "\n";
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Z)) ConsoleLog.gameObject.SetActive(!ConsoleLog.gameObject.activeSelf);
        if(Input.GetKeyDown(KeyCode.L)) ConsoleLog.text = string.Empty;
    }
}
