/*
 * Drives a paged help screen: on first start it fills every HelpPage from the scene's Slot, then a
 * ScrollRectSnap shows one page at a time. Update moves to the next page after AutoPageChangeTime
 * idle seconds and wraps back to the first. A mouse press restarts the idle timer, and each page
 * change the snap reports re-arms the timer.
 */
using UnityEngine;
using TALNETRO;

public class HelpPanel : MonoBehaviour
{
    [Range(0.0f, 30.0f)]
    public float AutoPageChangeTime = 5f;

    public ScrollRectSnap ScrollSnap;

    public HelpPage[] HelpPages;

    public int CurrentPageIndex;

    private Slot _slot;

    private float _timeCount;

    private bool _startPageChange;

    private bool _isInit = false;

    private void OnEnable()
    {
        // Skipped on the first enable, which Unity runs before Start, so SetPage is never called
        // before ScrollSnap.Init; later enables return to page 0.
        if(_isInit)
        {
            CurrentPageIndex = 0;
            ScrollSnap.SetPage(CurrentPageIndex);
        }
        _timeCount = 0f;
        ScrollSnap.onChangePage += OnPageChange;
    }

    private void OnDisable()
    {
        CurrentPageIndex = 0;
        ScrollSnap.onChangePage -= OnPageChange;
    }

    private void OnPageChange()
    {
        _timeCount = 0f;
        _startPageChange = false;
    }

    private void Awake()
    {
        if (HelpPages == null || HelpPages.Length == 0)
        {
            HelpPages = GetComponentsInChildren<HelpPage>(true);
        }
        _slot = FindObjectOfType<Slot>();
    }

    private void Start()
    {
        if(!_isInit)
        {
            _isInit = true;
            if (HelpPages != null && HelpPages.Length > 0)
            {
                int setPayIndex = 0;
                for (int i = 0; i < HelpPages.Length; ++i)
                {
                    HelpPages[i].index = i;
                    HelpPages[i].SetupInfo(_slot, setPayIndex);
                    // Each page starts one set before where the previous page's PayObjects end;
                    // with 4 PayObjects per page, pages start at 0, 3 and 6.
                    setPayIndex += HelpPages[i].PayObjects.Length - 1;
                }
            }
            CurrentPageIndex = 0;
        }
        ScrollSnap.Init();
        ScrollSnap.SetPage(CurrentPageIndex);
    }

    private void Update()
    {
        if(AutoPageChangeTime > 0 && !_startPageChange)
        {
            if (Input.GetMouseButtonDown(0))
            {
                _timeCount = 0f;
            }
            else
            {
                _timeCount += Time.deltaTime;
                if(_timeCount >= AutoPageChangeTime)
                {
                    _startPageChange = true;
                    CurrentPageIndex++;
                    if(CurrentPageIndex >= ScrollSnap.dots.length)
                    {
                        CurrentPageIndex = 0;
                    }
                    ScrollSnap.SetPage(CurrentPageIndex);
                }
            }
        }
    }
}
