/*
 * Drives the orthographic main camera from TouchKit gestures. Start registers tap, pan and pinch
 * recognizers. Taps in map mode first try the zeppelin's collider and otherwise resolve to a hex
 * tile. Pans and pinches move and zoom the view, and every move refreshes CameraRect and the
 * starfield scroll. Update recomputes the over flag each frame, and that flag makes the gesture
 * handlers ignore touches that land on UI.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using meldenex.assets;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.map;

public class TouchCamera : MonoBehaviour
{
    public delegate void TileSelected(Tile tile);
    public TileSelected tileSelected;

    public Image starsBack, starsFront;
    private Camera cameraMain;
    [HideInInspector]
    public Rect CameraRect;
    [HideInInspector]
    public bool mapMode;
    public int minZoom, maxZoom;
    private float horizExtent;

    private Vector3 cameraPosition;
    private Transform cameraTrans;

    private float startZoom;
    private int fingerID = -1;

    /// <summary>
    /// Set from UI hit tests in OverGUI; while it is true, taps, pans and pinches are ignored.
    /// </summary>
    private bool over;

    private Material starsBackMat;
    private Material starsFrontMat;
    /// <summary>
    /// Set after a map tap and cleared in the next Update, so a second tap event in the same frame
    /// is dropped.
    /// </summary>
    private bool tapped;

    private void Start()
    {
        fingerID = 0;
        cameraMain = Camera.main;
        cameraTrans = cameraMain.transform;
        startZoom = cameraMain.orthographicSize;
        CameraRect = new Rect();

        var tapRecognizer = new TKTapRecognizer();
        tapRecognizer.numberOfTouchesRequired = 1;
        tapRecognizer.numberOfTapsRequired = 1;
        tapRecognizer.gestureRecognizedEvent += CheckClick;
        TouchKit.addGestureRecognizer(tapRecognizer);

        var panRecognizer = new TKPanRecognizer(0.5f);
        panRecognizer.minimumNumberOfTouches = 1;
        panRecognizer.gestureRecognizedEvent += OnMove;
        // Also bound to completion so that the final delta of a drag still moves the camera.
        panRecognizer.gestureCompleteEvent += OnMove;
        TouchKit.addGestureRecognizer(panRecognizer);

        var pinchRecognizer = new TKPinchRecognizer();
        pinchRecognizer.gestureRecognizedEvent += OnZoom;
        pinchRecognizer.gestureCompleteEvent += OnZoomEnd;
        TouchKit.addGestureRecognizer(pinchRecognizer);

        starsBackMat = starsBack.material;
        starsFrontMat = starsFront.material;
    }

    private void Update()
    {
        if (Input.touches.Length > 0)
        {
            OverGUI();
        }
        else
        {
            over = false;
        }
        if (tapped)
        {
            tapped = false;
        }
    }

    public void MoveCameraTo(Vector3 click, bool snap = false)
    {
        click.z = cameraTrans.position.z;
        MoveInBounds(click, snap);
    }

    public void ResetZoom()
    {
        cameraMain.orthographicSize = startZoom;
        UpdateCameraRectSize();
    }

    public void UpdateCameraRectPosition()
    {
        CameraRect.x = cameraTrans.position.x - horizExtent * 0.5f - (44.4f * 0.05f);
        CameraRect.y = cameraTrans.position.y - cameraMain.orthographicSize - (51.2f * 0.05f);
        starsBackMat.SetTextureOffset("_MainTex", cameraTrans.position * 0.02f);
        starsFrontMat.SetTextureOffset("_MainTex", cameraTrans.position * 0.03f);
    }

    public void UpdateCameraRectSize()
    {
        float y = cameraMain.orthographicSize * 2;
        horizExtent = (y * Screen.width) / Screen.height;
        CameraRect.width = horizExtent + (44.4f * 0.1f);
        CameraRect.height = y + (51.2f * 0.1f);
        UpdateCameraRectPosition();
    }

    void CheckClick(TKTapRecognizer tapRecognizer)
    {
        if (tapped) return;
        if (over) return;
        if (!EventSystem.current) return;
        if (EventSystem.current.IsPointerOverGameObject() || EventSystem.current.IsPointerOverGameObject(fingerID)) return;

        if (!mapMode) return;

        var clickWorld = (Vector2)cameraMain.ScreenToWorldPoint(tapRecognizer.touchLocation());

        if (GameControl.game.hexMap.zeppelin.isActive && GameControl.game.hexMap.zeppelin.boxCollider.OverlapPoint(clickWorld))
        {
            GameControl.game.DropCrate();
            GameControl.game.soundControl.Play(Sounds.CityLevelUp);
            return;
        }

        int row, column;
        ScreenToHex(clickWorld.x, clickWorld.y, out row, out column);
        var tile = GameControl.game.map.GetTile(row, column);
        if (tile != null)
        {
            tileSelected(tile);
        }

        tapped = true;
    }

    void OnMove(TKPanRecognizer panRecognizer)
    {
        if (over) return;
        if (!mapMode) return;
        // Negated so the map follows the finger, and capped at 2 world units per event so that a
        // large jump cannot fling the view.
        var trans = Vector3.ClampMagnitude(-panRecognizer.deltaTranslation * Time.deltaTime, 2f);

        MoveInBounds(cameraTrans.position + trans, true);
    }

    void OnZoom(TKPinchRecognizer pinchRecognizer)
    {
        if (over) return;
        if (!mapMode) return;
        // A pinch deltaScale of 0.1 shrinks the size by 0.6, which zooms in; the result is then
        // held within minZoom to maxZoom.
        cameraMain.orthographicSize = Mathf.Min(maxZoom, Mathf.Max(minZoom, cameraMain.orthographicSize + (pinchRecognizer.deltaScale * -6f)));
    }

    void OnZoomEnd(TKPinchRecognizer obj)
    {
        if (!mapMode) return;
        // CameraRect is resized only when the pinch ends, so it lags behind the zoom while the
        // pinch is in progress.
        UpdateCameraRectSize();
    }

    void ScreenToHex(float x, float y, out int row, out int column)
    {
        // Rows are 1.92 units apart and columns 2.22 apart, and even rows are shifted by 1.11.
        // Subtracting 1 for negative values makes the integer cast round down.
        y += HexMap.TileC;
        row = (int)(y / HexMap.TileH75) - (y < 0 ? 1 : 0);

        bool rowIsEven = (row % 2 == 0);
        x += rowIsEven ? HexMap.TileWH : 0;
        column = (int)(x / HexMap.TileWidth) - (x < 0 ? 1 : 0);

        double dY = y - (row * HexMap.TileH75);
        double dX = x - (column * HexMap.TileWidth);

        // The sloped lines (slope 0.64/1.11) are the top edges of the hexagon; a point above one
        // of them belongs to the next row's neighbouring tile. For example, world (0,0) gives dY
        // 0.64 and dX 1.11, which lies below both lines, so the result is row 0, column 0.
        if (dY > (HexMap.TileM * dX) + HexMap.TileHH)
        {
            row += 1;
            if (rowIsEven) column -= 1;
        }
        else if (dY > -HexMap.TileM * (dX - HexMap.TileWidth) + HexMap.TileHH)
        {
            row += 1;
            if (!rowIsEven) column += 1;
        }
    }

    void MoveInBounds(Vector3 newPosition, bool snap = true)
    {
        cameraPosition = cameraTrans.position;
        var bounds = GameControl.game.gameData.mapBounds;
        // Clamps only the target position, so the view's edges can still extend past mapBounds by
        // half the screen.
        newPosition.Set(
            Mathf.Clamp(newPosition.x, bounds.xMin, bounds.xMax),
            Mathf.Clamp(newPosition.y, bounds.yMin, bounds.yMax),
            cameraPosition.z);
        cameraPosition = newPosition;

        if (snap)
        {
            cameraTrans.position = newPosition;
        }
        else
        {
            // The tween refreshes CameraRect and the stars on every step so they keep pace with
            // the glide; the call after it updates them at once for the snap case.
            cameraTrans.DOMove(newPosition, 0.6f, false).OnUpdate(UpdateCameraRectPosition);
        }

        UpdateCameraRectPosition();
    }

    void OverGUI()
    {
        over = EventSystem.current.IsPointerOverGameObject() || EventSystem.current.IsPointerOverGameObject(fingerID);
        if (!over)
        {
            // Treats a selected UI object or a selection in progress as a hit on the interface
            // too.
            over = EventSystem.current.currentSelectedGameObject || EventSystem.current.alreadySelecting;
        }

        if (!over && Input.touchCount > 0)
        {
            over = over || EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }

        if (!over && Input.touchCount > 1)
        {
            over = over || EventSystem.current.IsPointerOverGameObject(Input.GetTouch(1).fingerId);
        }
    }
}
