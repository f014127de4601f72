/*
 * Paints solid colours, hard-edged disks, random speckle and ring-weighted speckle into the
 * texture on this object's renderer, mapping world positions to texels through the main camera's
 * screen coordinates. The texture and camera are picked up in Awake and shared by every paint
 * method. All painting goes through SetPixel, so nothing shows until ApplyTexture uploads the
 * changes; callers batch several paint calls and then apply once.
 */
using UnityEngine;

public class PaintTexture : MonoBehaviour
{
    private Renderer _renderer;
    private Camera _camera;
    /// <summary>
    /// Texel (x, y) is addressed directly by screen pixel coordinates from the camera, so the
    /// mapping lines up only while the texture matches the screen in size.
    /// </summary>
    private Texture2D _texture;

    /// <summary>
    /// Awake runs before any Start, so the texture and camera are ready before other objects' Start
    /// methods begin painting.
    /// </summary>
    private void Awake()
    {
        InitializeTexture();
    }

    private void Start()
    {
    }

    public void ApplyTexture()
    {
        // SetPixel edits stay CPU-side until Apply uploads them, so this must follow a batch of
        // paint calls for them to appear.
        _texture.Apply();
    }

    private void InitializeTexture()
    {
        _renderer = GetComponent<Renderer>();
        _camera = Camera.main;
        // The material's existing main texture is reused when it is a Texture2D; a null texture
        // falls through to a new one.
        _texture = (Texture2D)_renderer.material.mainTexture;
        if (_texture == null)
        {
            // A fresh texture sized to the screen keeps the one-texel-per-screen-pixel addressing
            // used by the paint methods.
            _texture = new Texture2D(Screen.width, Screen.height);
        }

        // Assigning back makes a newly created texture the one the renderer draws.
        _renderer.material.mainTexture = _texture;
    }

    public void PaintBackground(Color color)
    {
        if (_texture == null)
        {
            // Covers a call that comes before Awake, so the loops below never touch a null
            // texture.
            InitializeTexture();
        }

        for (int y = 0; y < _texture.height; y++)
        {
            for (int x = 0; x < _texture.width; x++)
            {
                _texture.SetPixel(x, y, color);
            }
        }
    }

    public void PaintCircle(Vector3 worldCenter, int pixelRadius, Color color)
    {
        // The radius is in screen pixels, so the disk keeps its pixel size whatever the camera
        // zoom. The point is flattened, as its z is the distance from the camera.
        Vector3 screenPoint = (Vector2)_camera.WorldToScreenPoint(worldCenter);
        // Bounding square of the disk in screen pixels, e.g. centre (100, 50) with radius 10 gives
        // x 90..110 and y 40..60 before clamping.
        int yMin = (int) screenPoint.y - pixelRadius;
        int yMax = (int) screenPoint.y + pixelRadius;
        int xMin = (int) screenPoint.x - pixelRadius;
        int xMax = (int) screenPoint.x + pixelRadius;

        if (yMin < 0)
        {
            yMin = 0;
        }

        // Upper bounds are clamped to width/height rather than width-1 because the loops below use
        // an exclusive upper limit.
        if (yMax > _texture.height)
        {
            yMax = _texture.height;
        }

        if (xMin < 0)
        {
            xMin = 0;
        }
        
        if (xMax > _texture.width)
        {
            xMax = _texture.width;
        }

        for (int y = yMin; y < yMax; y++)
        {
            for (int x = xMin; x < xMax; x++)
            {
                // Strict less-than keeps pixels lying exactly at the radius unpainted.
                if (Vector3.Distance(new Vector3(x, y),screenPoint) < pixelRadius)
                {
                    _texture.SetPixel(x, y, color);
                }
            }
        }

    }

    public void RandomPaint(float minX, float maxX, float minY, float maxY, Color color, float density)
    {
        // Builds corners at z = 0 from the separate min/max values and forwards them to the
        // rectangle overload.
        RandomPaint(new Vector3(minX, minY, 0), new Vector3(maxX, maxY, 0), color, density);
    }

    public void RandomPaint(float minX, float maxX, float minY, float maxY,
        Vector3 worldCenter, int pixelRadius, Color color, float density)
    {
        // Same packing of corners, forwarded to the ring-weighted speckle.
        RandomCirclePaint(
            new Vector3(minX, minY, 0),
            new Vector3(maxX, maxY, 0),
            worldCenter, pixelRadius, color, density);

    }

    /// <summary>
    /// Each pixel in the clamped screen rectangle is painted with a probability that falls off in
    /// five bands of distance from the centre. Pixels beyond the radius, still inside the
    /// rectangle, take the outermost 0.2 * density chance. Example: radius 10 and density 0.5, a
    /// pixel 7 px away fails the 8 test, passes the 6 test and is painted with chance 0.2.
    /// </summary>
    public void RandomCirclePaint(
        Vector3 BottomLeft, Vector3 TopRight,
        Vector3 worldCenter, int pixelRadius, Color color, float density)
    {
        Vector3 screenPoint = (Vector2)_camera.WorldToScreenPoint(worldCenter);
        Vector2 screenPointBottomLeft = _camera.WorldToScreenPoint(BottomLeft);
        Vector2 screenPointTopRight = _camera.WorldToScreenPoint(TopRight);

        // If the corners project outside the screen they are clamped to it; a bottom-left that
        // lands above or right of top-right leaves a loop range empty, so nothing is painted.
        int yMin = Mathf.Clamp((int)(screenPointBottomLeft.y), 0, _texture.height);
        int yMax = Mathf.Clamp((int)(screenPointTopRight.y), 0, _texture.height);
        int xMin = Mathf.Clamp((int)(screenPointBottomLeft.x), 0, _texture.width);
        int xMax = Mathf.Clamp((int)(screenPointTopRight.x), 0, _texture.width);

        for (int y = yMin; y < yMax; y++)
        {
            for (int x = xMin; x < xMax; x++)
            {
                Vector3 currentPoint = new Vector3(x, y);
                if (Vector3.Distance(currentPoint, screenPoint) > 0.8f * pixelRadius)
                {
                    if (Random.Range(0f, 1f) <= 0.2f * density)
                    {
                        _texture.SetPixel(x, y, color);
                    }
                }
                else if (Vector3.Distance(currentPoint, screenPoint) > 0.6f * pixelRadius)
                {
                    if (Random.Range(0f, 1f) <= 0.4f * density)
                    {
                        _texture.SetPixel(x, y, color);
                    }
                }
                else if (Vector3.Distance(currentPoint, screenPoint) > 0.4f * pixelRadius)
                {
                    if (Random.Range(0f, 1f) <= 0.6f * density)
                    {
                        _texture.SetPixel(x, y, color);
                    }
                }
                else if (Vector3.Distance(currentPoint, screenPoint) > 0.2f * pixelRadius)
                {
                    if (Random.Range(0f, 1f) <= 0.8f * density)
                    {
                        _texture.SetPixel(x, y, color);
                    }
                }
                else
                {
                    if (Random.Range(0f, 1f) <= density)
                    {
                        _texture.SetPixel(x, y, color);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uniform speckle: every pixel in the clamped rectangle is painted independently with chance
    /// density, so density 1 fills it and 0 paints almost nothing.
    /// </summary>
    public void RandomPaint(Vector3 BottomLeft, Vector3 TopRight, Color color, float density)
    {
        Vector2 screenPointBottomLeft = _camera.WorldToScreenPoint(BottomLeft);
        Vector2 screenPointTopRight = _camera.WorldToScreenPoint(TopRight);

        int yMin = Mathf.Clamp((int) (screenPointBottomLeft.y), 0, _texture.height);
        int yMax = Mathf.Clamp((int) (screenPointTopRight.y), 0, _texture.height);
        int xMin = Mathf.Clamp((int) (screenPointBottomLeft.x), 0, _texture.width);
        int xMax = Mathf.Clamp((int) (screenPointTopRight.x), 0, _texture.width);

        for (int y = yMin; y < yMax; y++)
        {
            for (int x = xMin; x < xMax; x++)
            {
                if (Random.Range(0f, 1f) <= density)
                {
                    _texture.SetPixel(x, y, color);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
		
    }
}
