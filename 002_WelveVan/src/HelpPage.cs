/*
 * Fills one help page with payout tables by handing each PayObject child the slot's pay set for
 * consecutive indices, starting at the given offset.
 */
using UnityEngine;
using TALNETRO;

public class HelpPage : ScrollContent
{
    public PayObject[] PayObjects;

    private void Awake()
    {
        if(PayObjects == null || PayObjects.Length == 0)
        {
            PayObjects = GetComponentsInChildren<PayObject>(true);
        }
    }

    public void SetupInfo(Slot slot, int startIndex = 0)
    {
        if(PayObjects != null && PayObjects.Length > 0)
        {
            // index counts the PayObjects filled so far; sets past the last PayObject are passed
            // over.
            int index = 0;
            for(int i = startIndex; i<slot.symbolSets.Count; ++i)
            {
                PaysWrapper paysWrapper = slot.setPays[i];
                if(index < PayObjects.Length)
                {
                    PayObjects[index].SetupInfo(paysWrapper);
                    ++index;
                }
            }
        }
    }
}
