/*
 * Holds the label references, colours and pressed text offset that AutoSpinButton reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonParams : MonoBehaviour
{
    public Vector3 DownPosition;
    public Transform TextContainer;

    public Text SpinText;
    public Text CountText;

    public Color SpinColor = Color.green;
    public Color StopColor = Color.red;
}
