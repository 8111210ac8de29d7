/*
 * Places the child GameIconButtons on a circular arc, evenly spaced in angle, and spins the ring
 * with drags, coasting and idle auto-spin. The arc comes from ShapeCreator's StartDegree,
 * EndDegree and Radius. Each icon's scale depends on where the PlanetCamera sees it on screen.
 * Update reads the mouse: a press on an icon is a possible tap, and a drag sets a rotation rate
 * that slows down after release. UpdateMovement places every icon each frame, starting from the
 * first button's Angle. Awake must fill _buttons before OnEnable uses it, and Unity calls Awake
 * first on the same object.
 */
using UnityEngine;

public class IconRotation : MonoBehaviour {
    /// <summary>
    /// Turns a drag offset in viewport units into a rate. For example, a drag of 0.02 of the screen
    /// gives a rate of 30.
    /// </summary>
    private const float kSpeed = 1500;
    private const float kMaxScale = 1.45f;
    private const float kMinScale = 0.75f;
    /// <summary>
    /// Width of the screen band, in viewport units, over which icons grow from kMinScale to
    /// kMaxScale.
    /// </summary>
    private const float kMaxScaleArea = 0.425f;
    /// <summary>
    /// Exponent of the scale curve; 2 makes the growth quadratic.
    /// </summary>
    private const float kMaxPower = 2f;

    public ShapeCreator ShapeCreator;
    [Range(0f, 1f)]
    public float StartIndexPercent;
    public bool FlipIndex;

    public bool IsActive = true;
    public bool IsMoving = true;

    /// <summary>
    /// Set when a drag leaves every collider. Drag input is then ignored until the mouse button is
    /// released.
    /// </summary>
    private bool _isSwipeLock = false;
    private bool _isDown = false;
    private bool _isAnimationPlay = false;
    /// <summary>
    /// True from a press on an icon until the pointer leaves that icon or the button is released.
    /// While it is true, dragging does not turn the ring.
    /// </summary>
    private bool _isPotentialClick = false;
    private bool _stoppedSpinning = true;
    private float _maxDegree;
    private float _idleTime;

    private float _rate = 0f;
    /// <summary>
    /// Index of the pressed icon in _buttons. It is -1 after a drag release, which means no icon is
    /// selected.
    /// </summary>
    private int _activeIndex = 0;
    private Camera _planetCamera;
    private GameIconButton[] _buttons;

    private Vector2 _clickSpot = Vector2.zero;
    private Vector2 _startOffset = Vector2.zero;
    private Vector2 _offset = Vector2.zero;

    void OnEnable() {
        if(ShapeCreator != null) {
            // Gap between neighbouring icons. For example, an arc from 0 to 360 with 12 buttons
            // gives 30 degrees.
            _maxDegree = ((ShapeCreator.EndDegree - ShapeCreator.StartDegree) / _buttons.Length);
            if(FlipIndex) {
                // The flipped layout starts at (1 - StartIndexPercent) × EndDegree, rounded, and
                // places the icons in decreasing angle. For example, with StartDegree 0, EndDegree
                // 360 and 0.25, the icons sit at 270, 240 and so on, and -30 wraps to 330.
                float totalDeg = Mathf.RoundToInt((1.0f - StartIndexPercent) * ShapeCreator.EndDegree);
                for(int i = 0; i < _buttons.Length; i++) {
                    // Wrapping fixes only one pass, so it assumes an overshoot smaller than one
                    // span of the arc.
                    if(totalDeg < ShapeCreator.StartDegree) {
                        float sigma = ((ShapeCreator.StartDegree - totalDeg));
                        totalDeg = ShapeCreator.EndDegree - sigma;
                    }
                    float rad = (totalDeg * Mathf.Deg2Rad);
                    float x = ShapeCreator.Radius * Mathf.Cos(rad);
                    float y = ShapeCreator.Radius * Mathf.Sin(rad);
                    Vector3 pos = new Vector3(x, y, 0f);
                    _buttons[i].transform.localPosition = pos;

                    float scale = GetScaleFromViewPort(kMaxScale, kMinScale, _buttons[i].transform.position);
                    _buttons[i].transform.localScale = new Vector3(scale, scale, 0f);
                    _buttons[i].Angle = totalDeg;

                    totalDeg -= _maxDegree;
                }
            }
            else {
                // The forward layout starts at StartIndexPercent × StartDegree, rounded, and
                // places the icons in increasing angle. With StartDegree 0 it starts at 0 whatever
                // the percent.
                float totalDeg = Mathf.RoundToInt(StartIndexPercent * ShapeCreator.StartDegree);
                for(int i = 0; i < _buttons.Length; i++) {
                    if(totalDeg > ShapeCreator.EndDegree) {
                        float sigma = (totalDeg - ShapeCreator.EndDegree);
                        totalDeg = ShapeCreator.StartDegree + sigma;
                    }
                    float rad = (totalDeg * Mathf.Deg2Rad);
                    float x = ShapeCreator.Radius * Mathf.Cos(rad);
                    float y = ShapeCreator.Radius * Mathf.Sin(rad);
                    Vector3 pos = new Vector3(x, y, 0f);
                    _buttons[i].transform.localPosition = pos;

                    float scale = GetScaleFromViewPort(kMaxScale, kMinScale, _buttons[i].transform.position);
                    _buttons[i].transform.localScale = new Vector3(scale, scale, 0f);
                    _buttons[i].Angle = totalDeg;

                    totalDeg += _maxDegree;
                }
            }            
        }
    }

    /// <summary>
    /// Only the first button moves by rate × fixedDeltaTime, and every other button follows at
    /// exact _maxDegree steps. This keeps the spacing fixed, and each step is the same size
    /// whatever the real frame time.
    /// </summary>
    private void UpdateMovement() {
        if(ShapeCreator != null) {
            float iteratorDegree = _buttons[0].Angle + (_rate * Time.fixedDeltaTime);
            for(int i = 0; i < _buttons.Length; i++) {
                // The rate can be negative, so the angle must wrap at both ends of the arc.
                if(iteratorDegree < ShapeCreator.StartDegree) {
                    float sigma = ((ShapeCreator.StartDegree - iteratorDegree));
                    iteratorDegree = ShapeCreator.EndDegree - sigma;
                }
                if(iteratorDegree > ShapeCreator.EndDegree) {
                    float sigma = (iteratorDegree - ShapeCreator.EndDegree);
                    iteratorDegree = ShapeCreator.StartDegree + sigma;
                }

                float rad = (iteratorDegree * Mathf.Deg2Rad);
                float x = ShapeCreator.Radius * Mathf.Cos(rad);
                float y = ShapeCreator.Radius * Mathf.Sin(rad);
                Vector3 pos = new Vector3(x, y, 0f);
                _buttons[i].transform.localPosition = pos;

                float scale = GetScaleFromViewPort(kMaxScale, kMinScale, _buttons[i].transform.position);
                _buttons[i].transform.localScale = new Vector3(scale, scale, 0f);
                _buttons[i].Angle = iteratorDegree;

                if(FlipIndex) {
                    iteratorDegree -= _maxDegree;
                }
                else {
                    iteratorDegree += _maxDegree;
                }
            }
        }
    }

    public void UpdateChallenge() {
        if(_buttons != null) {
            for(int i = 0; i < _buttons.Length; i++) {
                if(_buttons[i].gameObject.activeSelf) {
                    _buttons[i].UpdateChallenge();
                }
            }
        }
    }

    /// <summary>
    /// Stops the coroutines on every button, active or not. It is called after a successful
    /// ClickButton.
    /// </summary>
    public void StopAllDownload() {
        for(int i = 0; i < _buttons.Length; i++) {
            _buttons[i].StopAndCleanup();
        }
    }

    /// <summary>
    /// Reads the position as a viewport point and averages x and y into val. Inside the widened box
    /// from -0.425 to 1.425, val below 0.425 or above 0.575 scales along ((distance to the
    /// edge)/0.425)² × 0.7 + 0.75, and the middle band gets the full 1.45. For example, val 0.2125
    /// gives 0.25 × 0.7 + 0.75 = 0.925. Outside the box the result stays at the minimum, 0.75.
    /// </summary>
    private float GetScaleFromViewPort(float max, float min, Vector3 position) {
        Vector2 vPoint = _planetCamera.WorldToViewportPoint(position);
        float maxCutOff = kMaxScaleArea;
        float half = 1f - kMaxScaleArea;
        float endCutOff = 1f + kMaxScaleArea;
        float negCutOff = -kMaxScaleArea;
        float minScale = min;
        float difScale = max - min;
        if((vPoint.x <= endCutOff && vPoint.x >= negCutOff) &&
           (vPoint.y <= endCutOff && vPoint.y >= negCutOff)) {
            float val = (vPoint.x + vPoint.y) * 0.5f;
            if(val > half) {
                minScale = (Mathf.Pow((1f - val) / kMaxScaleArea, kMaxPower) * difScale) + min;
            }
            else if(val < maxCutOff) {
                minScale = (Mathf.Pow(val / kMaxScaleArea, kMaxPower) * difScale) + min;
            }
            else {
                minScale = max;
            }
        }
        return minScale;
    }

    void Awake() {
        // Passing true also collects inactive children, so hidden icons still take slots on the
        // ring. A GameObject named "PlanetCamera" must exist in the scene.
        _buttons = GetComponentsInChildren<GameIconButton>(true);
        _planetCamera = GameObject.Find("PlanetCamera").GetComponent<Camera>();
    }

    void Start() {
        _idleTime = 0f;
        _isSwipeLock = false;
        _stoppedSpinning = true;
        _isDown = false;
        _activeIndex = 0;
        _rate = 0;
        _startOffset = Vector2.zero;
        _offset = Vector2.zero;
        _clickSpot = Vector2.zero;
    }

    void Update() {
        // All input and all movement pause while a popup or the foreground loading screen is
        // showing.
        if(!ForegroundManager.Instance.isPopupShow && !ForegroundManager.Instance.isLoading) {
            if(IsActive) {
                if(Input.GetMouseButton(0) && !_isSwipeLock) {
                    _idleTime = 0;
                    _stoppedSpinning = false;
                    // On the first frame of a press, a hit on an icon's sprite collider selects
                    // that icon. Setting the rate to zero stops the ring under the finger. The
                    // press point is stored as both the click spot and the start of the drag.
                    if(!_isDown && Input.GetMouseButtonDown(0)) {
                        Ray ray = _planetCamera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;
                        if(Physics.Raycast(ray, out hit)) {
                            for(int i = 0; i < _buttons.Length; i++) {
                                if(hit.collider.gameObject == _buttons[i].Sprite.gameObject) {
                                    _isDown = true;
                                    _activeIndex = i;
                                    _clickSpot = _planetCamera.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                                    _startOffset = _clickSpot;
                                    _isPotentialClick = true;
                                    _rate = 0;
                                    _buttons[_activeIndex].PressButton();
                                }
                            }

                            // A press on the collider tagged "SwipeDetector" starts a drag with no
                            // icon to tap.
                            if(!_isDown && hit.collider.CompareTag("SwipeDetector")) {
                                _isDown = true;
                                _clickSpot = _planetCamera.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                                _startOffset = _clickSpot;
                            }
                        }
                    }
                    else if(_isDown) {
                        // Each frame the drag start moves halfway toward the previous point.
                        // Example: start 0.50, then y 0.52 gives an offset of -0.02 and a rate of
                        // -30. If the finger stays at 0.52, the start becomes 0.51, giving -0.01
                        // and a rate of -15, so the rate fades once the finger stops.
                        _startOffset = (_startOffset + _clickSpot) * 0.5f;
                        _clickSpot = _planetCamera.ScreenToViewportPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
                        _offset = _clickSpot;
                        Ray ray = _planetCamera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;
                        if(_isPotentialClick) {
                            // Moving off the pressed icon cancels the tap and releases the icon.
                            // Dragging only takes effect from the next frame.
                            if(!Physics.Raycast(ray, out hit) || hit.collider.gameObject != _buttons[_activeIndex].Sprite.gameObject) {
                                _isPotentialClick = false;
                                _buttons[_activeIndex].ReleaseButton();                           
                            }
                        }
                        else if(Physics.Raycast(ray, out hit)) {
                            float offsetY = (_startOffset.y - _offset.y);
                            float offsetX = (_startOffset.x - _offset.x);
                            // The axis with the larger movement sets the direction, so both
                            // vertical and horizontal swipes turn the ring.
                            float offset = Mathf.Abs(offsetY) >= Mathf.Abs(offsetX) ? offsetY : offsetX;
                            _rate = (offset) * kSpeed;
                        }
                        else {
                            _isSwipeLock = true;
                        }
                    }
                }
                else if(_isDown && _isPotentialClick) {
                    Ray ray = _planetCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if(Physics.Raycast(ray, out hit) && hit.collider.gameObject == _buttons[_activeIndex].Sprite.gameObject) {
                        if(_buttons[_activeIndex].ClickButton()) {
                            StopAllDownload();
                        }
                    }
                    _buttons[_activeIndex].ReleaseButton();                    
                    _isPotentialClick = false;
                    _isDown = false;
                }
                else {
                    // While the ring is still coasting, the idle timer stays at zero, so auto-spin
                    // waits until the ring has fully stopped.
                    if(!_stoppedSpinning) {
                        _idleTime = 0;
                    }
                    if(_isDown) {
                        if(_activeIndex != -1) {
                            _buttons[_activeIndex].ReleaseButton();
                        }
                        _activeIndex = -1;
                        _isDown = false;
                    }
                    if(_isSwipeLock && !Input.GetMouseButton(0)) {
                        _isSwipeLock = false;
                    }
                    if(_rate != 0f) {
                        // The rate shrinks by 2.5% each frame and is set to zero at 0.5. For
                        // example, a rate of 30 needs about 162 frames to reach that point.
                        _rate *= 0.975f;
                        if(Mathf.Abs(_rate) <= 0.5f) {
                            _stoppedSpinning = true;
                            _rate = 0;
                        }
                    }
                }
            }
            else {
                // When the ring is inactive, input only records a tap on the swipe detector, and
                // only while _isAnimationPlay is still false.
                if(Input.GetMouseButtonDown(0) && !_isAnimationPlay) {
                    Ray ray = _planetCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if(Physics.Raycast(ray, out hit) && hit.collider.CompareTag("SwipeDetector")) {
                        _isAnimationPlay = true;
                    }
                }
            }

            if(IsMoving) {
                _idleTime += Time.deltaTime;
                // The auto-spin speeds up after 2 idle seconds: 5 × (t - 2) gives 5 at 3 seconds.
                // From 4 seconds on it stays at 10. These values replace any leftover drag rate.
                if(_idleTime > 4.0f) {
                    _rate = 10f;
                }
                else if(_idleTime > 2.0f) {
                    _rate = 5f * (_idleTime - 2.0f);
                }

                UpdateMovement();
            }            
        }
    }
}
