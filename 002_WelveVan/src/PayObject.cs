/*
 * Lists a pay set's non-zero payouts in PayLineInfo rows, each labelled with its 1-based position
 * in the set.
 */
using UnityEngine;

public class PayObject : MonoBehaviour
{
    public PayLineInfo[] PayLineInfos;

    private void Awake()
    {
        if(PayLineInfos == null || PayLineInfos.Length == 0)
        {
            PayLineInfos = GetComponentsInChildren<PayLineInfo>(true);
        }
    }

    public void SetupInfo(PaysWrapper payment)
    {
        if (PayLineInfos != null && PayLineInfos.Length > 0)
        {
            int index = 0;
            for(int i=0; i < payment.pays.Count; ++i)
            {
                int amount = payment.pays[i];
                // Zero entries take no row: pays [0, 0, 5, 20] fill rows with "3"/"5x" and
                // "4"/"20x".
                if(amount > 0 && index < PayLineInfos.Length)
                {
                    PayLineInfos[index].SetPayment(i + 1, amount);
                    ++index;
                }
            }
        }
    }
}
