/*
 * Shows one pay line as two texts, a number and a multiplier, falling back to child objects named
 * "index" and "amount" when none are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayLineInfo : MonoBehaviour
{
    public Text PayIndex;

    public Text PayAmount;

    private void Awake()
    {
        if (PayIndex == null)
        {
            PayIndex = transform.Find("index").GetComponent<Text>();
        }

        if(PayAmount == null)
        {
            PayAmount = transform.Find("amount").GetComponent<Text>();
        }
    }

    public void SetPayment(int index, int amount)
    {
        if(PayIndex != null)
        {
            PayIndex.text = index.ToString();
        }
        if (PayAmount != null)
        {
            // For example, amount 25 shows as "25x".
            PayAmount.text = amount.ToString() + "x";
        }
    }
}
