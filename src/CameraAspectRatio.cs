/*
 * Keeps the camera viewport at a fixed aspect ratio by adding black bars at the sides or at the
 * top and bottom. Awake stores the camera and ratio in static fields, and Update re-runs SetCamera
 * whenever the screen size or fullscreen state changes. The static helpers convert screen and
 * mouse positions through the same viewport rect, so they need Awake to have run first.
 */
using UnityEngine;

public class CameraAspectRatio : MonoBehaviour {
	private static float wantedAspectRatio;
	
	private static Camera cam;
	private static Camera backgroundCam;
	
	private int lastScreenHeight;
	private int lastScreenWidth;
	private bool lastfullscreen;

	public float _wantedAspectRatio = 16f / 9f;
	public bool landscapeModeOnly = true;
	public static bool _landscapeModeOnly = true;

	private void Awake() {
		_landscapeModeOnly = landscapeModeOnly;
		cam = GetComponent<Camera>();
		
		if (!cam) cam = Camera.main;
		if (!cam) return;
		
		wantedAspectRatio = _wantedAspectRatio;
		
		SetCamera();
	}

	private void Update() {
		// The last* fields start at 0, so the first Update always calls SetCamera again.
		if (Screen.height != lastScreenHeight || Screen.width != lastScreenWidth || Screen.fullScreen != lastfullscreen) {
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
			lastfullscreen = Screen.fullScreen;
			
			SetCamera();
		}
	}
	
	public static void SetCamera() {
		float windowAspect = 0;
		
		if (Screen.orientation == ScreenOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.LandscapeLeft) {
			windowAspect = (float)Screen.width / (float)Screen.height;
		}
		else if (Screen.height > Screen.width && _landscapeModeOnly) {
			// In portrait with landscapeModeOnly the ratio is inverted, as if the device were
			// turned sideways.
			windowAspect = (float)Screen.height / (float)Screen.width;
		}
		else windowAspect = (float)Screen.width / (float)Screen.height;

		// Ratios are compared after truncation to two decimals, so 1.7777 and 1.7701 both count as
		// 1.77. A windowed match uses the full viewport and drops any background camera.
		if (!Screen.fullScreen &&
		    ((int)(windowAspect * 100) / 100f) == ((int)(wantedAspectRatio * 100) / 100f)) {
			cam.rect = new Rect(0, 0, 1, 1);
			if (backgroundCam) Destroy (backgroundCam.gameObject);
			return;
		}
		
		// if the window is wider, add bars on the left and right
		if (windowAspect > wantedAspectRatio) {
			// normalized width of the viewport
			float width = 1 - wantedAspectRatio / windowAspect;
			// center the camera
			cam.rect = new Rect(width / 2, 0, 1 - width, 1);
		}
		else { // resize vertically and center
			// normalized height of the viewport
			float height = 1 - windowAspect / wantedAspectRatio;
			// center the camera
			cam.rect = new Rect(0, height / 2, 1, 1 - height);
		}
		
		// The bars are drawn by a second camera at the lowest depth that renders no layers and
		// only clears to black.
		if (!backgroundCam) {
			backgroundCam = new GameObject("Background Camera", new[]{typeof(Camera)}).GetComponent<Camera>();
			backgroundCam.depth = int.MinValue;
			backgroundCam.clearFlags = CameraClearFlags.SolidColor;
			backgroundCam.backgroundColor = Color.black;
			backgroundCam.cullingMask = 0;
			backgroundCam.transform.parent = Camera.main.transform.parent;
		}
	}

	#region Utils

	#region Screen dimensions
	/// <summary>
	/// Pixel size of the viewport: a 1080-high screen with a rect 0.75 high gives 810.
	/// </summary>
	public static int ScreenHeight {
		get {return (int)(Screen.height * cam.rect.height);}
	}
	public static int ScreenWidth {
		get {return (int)(Screen.width * cam.rect.width);}
	}

	#endregion

	#region Screen offsets
	public static int XOffset {
		get {return (int)(Screen.width * cam.rect.x);}
	}
	public static int YOffset {
		get {return (int)(Screen.height * cam.rect.y);}
	}
	#endregion

	#region Screen rect
	public static Rect ScreenRect {
		get {return new Rect(
				cam.rect.x * Screen.width,
				cam.rect.y * Screen.height,
				cam.rect.width * Screen.width,
				cam.rect.height * Screen.height
			);
		}
	}
	#endregion

	#region Mouse position
	/// <summary>
	/// Subtracts the bar offset so that (0,0) is the viewport's bottom-left corner. With a 0.125
	/// vertical offset on a 1080-high screen, y drops by 135.
	/// </summary>
	public static Vector3 MousePosition {
		get {
			Vector3 pos = Input.mousePosition;
			pos.y -= (int)(cam.rect.y * Screen.height);
			pos.x -= (int)(cam.rect.x * Screen.width);
			return pos;
		}
	}

	/// <summary>
	/// Clamps rather than shifts: each axis of the GUI mouse position is kept inside the viewport's
	/// pixel range.
	/// </summary>
	public static Vector2 GuiMousePosition {
		get {
			Vector2 pos = Event.current.mousePosition;

			pos.y = Mathf.Clamp(pos.y,
			                    cam.rect.y * Screen.height, 
			                    cam.rect.y * Screen.height + cam.rect.height * Screen.height);

			pos.x = Mathf.Clamp(pos.x,
			                    cam.rect.x * Screen.width,
			                    cam.rect.x * Screen.width + cam.rect.width * Screen.width);

			return pos;
		}
	}
	#endregion

	#endregion
}
