using UnityEngine;

namespace TALNETRO {
    /// <summary>
    /// Manages resolution differences between mobile device with differing screen ratios.
    /// </summary>
    public class ResolutionManager : MonoBehaviour {
        private static ResolutionManager _instance;
        private bool _resolutionSet;

        private Vector2 _referenceResolution = new Vector2(337.5f, 600f);

        /// <summary>
        /// Returns the singleton instance.
        /// </summary>
        public static ResolutionManager Instance {
            get {
                if (_instance == null) {
                    _instance = FindObjectOfType(typeof(ResolutionManager)) as ResolutionManager;

                    if (_instance == null) {
                        _instance = new GameObject("ResolutionManager").AddComponent<ResolutionManager>();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns whether or not the resolution has been set
        /// </summary>
        public bool ResolutionSet {
            get { return _resolutionSet; }
        }

        /// <summary>
        /// Gets the high resolution.
        /// </summary>
        /// <value>The high resolution.</value>
        public Vector2 HighResolution {
            get { return new Vector2(1920f, 1080f); }
        }

        /// <summary>
        /// Gets the medium resolution.
        /// </summary>
        /// <value>The medium resolution.</value>
        public Vector2 MediumResolution {
            get { return new Vector2(1280f, 720f); }
        }

        /// <summary>
        /// Gets the low resolution.
        /// </summary>
        /// <value>The low resolution.</value>
        public Vector2 LowResolution {
            get { return new Vector2(1024, 576); }
        }

        public Vector2 ReferenceResolution {
            get { return _referenceResolution; }
        }

        private void Awake() {
            DontDestroyOnLoad(this.gameObject);
        }

        /// <summary>
        /// In the update loop, check to see if the resolution has been set. For all intents and purposes, we only need it to be set
        /// once per run-time. Loop until it has been set.
        /// </summary>
        private void Update() {
            if (!_resolutionSet) {
                // Wait until a main camera exists and is active; returning leaves _resolutionSet
                // false so the check runs again next frame. The loop body only ever returns, so it
                // behaves as an if.
                while (Camera.main == null || (Camera.main != null && !Camera.main.gameObject.activeInHierarchy)) {
                    return;
                }

                // Attempt to make the screen as close to 1920 or 1080 as possible. 
                AndroidSetResolution();

                // Set after the attempt whether or not SetResolution was called, so the resolution
                // is only tried once per run.
                _resolutionSet = true;
            }
        }

        /// <summary>
        /// Sets the resolution for Android based on the ideal width.
        /// </summary>
        private void AndroidSetResolution() {
            Vector2 idealResolution;
            // systemMemorySize is in megabytes: 2048 or less picks the low tier, up to 3072 the
            // medium tier, anything above the high tier.
            if (SystemInfo.systemMemorySize <= 2048) {
                idealResolution = LowResolution;
            }
            else if (SystemInfo.systemMemorySize <= 3072) {
                idealResolution = MediumResolution;
            }
            else {
                idealResolution = HighResolution;
            }

            // mediumresolution = 1280, 720
            float newWidth = (float)Screen.height / (float)Screen.width;

            // The tier's smaller dimension becomes the width, which assumes portrait. For example
            // a 1080x2340 screen with the medium tier gives 720 wide and 2340/1080*720 = 1560
            // tall.
            int width = Mathf.RoundToInt(idealResolution.y);
            int height = Mathf.RoundToInt(newWidth * idealResolution.y);

            // Only ever scales down; if either dimension would not shrink, the native resolution
            // is kept.
            if (width < Screen.width && height < Screen.height) {
                Screen.SetResolution(width, height, true);
            }
        }

        public float WidthHeightRatio() {
            float width = Screen.width;
            float height = Screen.height;
            // Width over height, so portrait screens give values below 1; a zero-height screen
            // would give infinity or NaN.
            float ratio = width / height;
            return ratio;
        }

        public float RatioFactor() {
            // Reference width/height (337.5/600 = 0.5625) divided by the screen's ratio; above 1
            // means the screen is narrower than the reference, e.g. 0.5625 / 0.5 = 1.125 on a 1:2
            // screen.
            return (_referenceResolution.x / _referenceResolution.y) / WidthHeightRatio();
        }

        /// <summary>
        /// If the screen size is smaller in a single dimension than the reference resolution, it is too small.
        /// </summary>
        /// <returns><c>true</c>, if than reference was too shortened, <c>false</c> otherwise.</returns>
        public bool LongerThanReference() {
            float ratio = ResolutionManager.Instance.WidthHeightRatio();
            // A fixed 1:2 width-to-height limit, not derived from the reference resolution.
            float referenceHeightRatio = 0.5f;

            if (ratio <= referenceHeightRatio) {
                return true;
            }

            return false;
        }

        public float GetWidthToHeightMatch(float referenceAspect) {
            // Height over width, compared with a value in the same orientation; returns 1 when the
            // screen is no taller than the reference and 0 when it is taller.
            float currentAspect = (float)Screen.height / Screen.width;
            if (currentAspect <= referenceAspect) {
                return 1;
            }
            else {
                return 0;
            }
        }


        /// <summary>
        /// Returns whether or not the device has an unsafe area (i.e. an odd size like the iPhone X)
        /// </summary>
        /// <returns></returns>
        private bool DeviceHasUnsafeArea() {
            return false;
        }

        /// <summary>
        /// Returns true if the app needs vertical bars.
        /// </summary>
        /// <returns><c>true</c>, if single dimension, <c>false</c> otherwise.</returns>
        public bool AppNeedsVerticalBars() {
            // For phones with safe areas, we use horizontal bars as well.
            if (DeviceHasUnsafeArea()) {
                return true;
            }

            // For the UI to FIT inside the vertical border, we need to use the vertical bars, other the UI gets cut off.
            if (LongerThanReference()) {
                return true;
            }

            // If the minigame uses vertical bars and we're on a large screen, we'll need vertical bars to support them.
            if (Constants.SINGLE_GAME_PLATFORM && 
                MiniGameProperties.Instance.UseVerticalBars() && 
                !LongerThanReference()) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the vert height for device.
        /// </summary>
        /// <returns>The vert height for device.</returns>
        /// <param name="canvasRect">Canvas rect.</param>
        /// <param name="referenceRes">Reference res.</param>
        public float GetBorderHeightForDevice(RectTransform canvasRect, Vector2 referenceRes) {
            float borderHeight = 0f;
            if (canvasRect != null && AppNeedsVerticalBars()) {
                if (MiniGameProperties.Instance.UseVerticalBars() && !MiniGameProperties.Instance.GameSelectionWorldMap()) {
                    // Half of the height difference goes to each bar, top and bottom; Abs keeps
                    // the value positive when the canvas is shorter than the reference.
                    borderHeight = Mathf.Abs(canvasRect.sizeDelta.y - referenceRes.y) / 2f;
                }
                else if (DeviceHasUnsafeArea()) {
                    // Safe-area bars are a fixed 4.89% of the canvas height.
                    borderHeight = canvasRect.sizeDelta.y * 0.0489f;
                }
            }

            return borderHeight;
        }

        /// <summary>
        /// Returns whether or not the editor screen bounds will match the device bounds.
        /// </summary>
        /// <returns><c>true</c>, if edit screen match mode was willed, <c>false</c> otherwise.</returns>
        public bool WillEditScreenMatchMode() {
            // Height over width of the reference (600/337.5 ≈ 1.78), matching what
            // GetWidthToHeightMatch computes for the screen.
            float referenceAspect = _referenceResolution.y / _referenceResolution.x;

            if (AppNeedsVerticalBars() && GetWidthToHeightMatch(referenceAspect) == 0) {
                return true;
            }

            return false;
        }
    }
}
