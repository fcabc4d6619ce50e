/*
 * Declares private state for showing text in a UI Text label, but no methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class Speech : MonoBehaviour
{
    private float speechSpeed = 0f;
    private UnityEngine.UI.Text textLabel;
    private int contentLength = 0;
    private int currentDisplayLength = 0;
    private string content;
    private bool isEnd;
    private int dialogLength;

}
