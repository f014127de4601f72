/*
 * Models a group of entities gathered around a centre, with a rectangular territory kept inside
 * the design bounds from the entity manager settings. Joining grows the radius in steps by member
 * count. After each resize or move, the radius and centre are pushed back inside the bounds, and
 * members are tweened by the same shift. DrawRectangle renders the outline from members' actual
 * positions, updates the label and lightly speckles the painted texture. DestroyLines, Dissolve
 * and Destroy release the drawing objects.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Vectrosity;

public class Tribe
{
    /// <summary>
    /// Base size for every radius step in Join; the radius is always a multiple of this, reduced
    /// only by bounds clamping.
    /// </summary>
    private Vector2 _initialRadius = new Vector2(1f, 1f);
    private PaintTexture _texturePainter;
    /// <summary>
    /// Territory edges are centre ± radius plus a 0.5 margin; these drive clamping and
    /// IsInTerritory.
    /// </summary>
    public Vector2 UpperBounds => new Vector2(TribeCenter.x + TribeRadius.x + 0.5f, TribeCenter.y + TribeRadius.y + 0.5f);
    public Vector2 LowerBounds => new Vector2(TribeCenter.x - TribeRadius.x - 0.5f, TribeCenter.y - TribeRadius.y - 0.5f);
    public Vector2 TribeRadius;
    private Camera _camera;
    private EntityManager.Settings.Design _entityManagerDesignSettings;
    private SpriteRenderer _emblem;
    private bool _isEmblemNotNull;

    public float MeanRadius => (TribeRadius.x + TribeRadius.y) / 2;
    /// <summary>
    /// Outline extents use members' real positions when there are any, otherwise the radius box,
    /// with 0.5 padding either way.
    /// </summary>
    public float MaxX => (TribeEntities.Count > 0 ? TribeEntities.Max(x => x.transform.position.x): TribeCenter.x + TribeRadius.x) + 0.5f;
    public float MinX => (TribeEntities.Count > 0 ? TribeEntities.Min(x => x.transform.position.x) : TribeCenter.x - TribeRadius.x) - 0.5f;
    public float MaxY => (TribeEntities.Count > 0 ? TribeEntities.Max(y => y.transform.position.y) : TribeCenter.y + TribeRadius.y) + 0.5f;
    public float MinY => (TribeEntities.Count > 0 ? TribeEntities.Min(y => y.transform.position.y) : TribeCenter.y - TribeRadius.y) - 0.5f;

    public List<VectorLine> Lines = new List<VectorLine>();
    public List<Entity> TribeEntities { get; private set; }
    public Color TribeColor { get; private set; }
    public Vector2 TribeCenter { get; private set; }
    public int TribeStrength => TribeEntities.Count;
    public SynSet CoreSynSet { get; private set; }
    public TextMeshProUGUI SynSetText { get; private set; }

    public Tribe(Color tribeColor, Vector2 tribeCenter, SynSet coreSynSet, TextMeshProUGUI synSetText, Camera camera, PaintTexture paintTexture,
        EntityManager.Settings.Design entityManagerDesignSettings, 
        EntityManager.Settings settings)
    {
        TribeColor = tribeColor;
        TribeCenter = tribeCenter;
        TribeEntities = new List<Entity>();
        CoreSynSet = coreSynSet;
        SynSetText = synSetText;
        _camera = camera;
        _texturePainter = paintTexture;
        _entityManagerDesignSettings = entityManagerDesignSettings;

        TribeRadius = _initialRadius;

        // Slides the centre so the territory fits, e.g. MaxXBound 10 and centre x 9.8 with radius
        // 1 gives UpperBounds.x 11.3, so the centre moves to 8.5 and the edge lands at 10.
        if (UpperBounds.x > _entityManagerDesignSettings.MaxXBound)
        {
            TribeCenter -= new Vector2(UpperBounds.x - _entityManagerDesignSettings.MaxXBound, 0);
        }
        if (LowerBounds.x < _entityManagerDesignSettings.MinXBound)
        {
            TribeCenter += new Vector2(_entityManagerDesignSettings.MinXBound - LowerBounds.x, 0);
        }
        if (UpperBounds.y > _entityManagerDesignSettings.MaxYBound)
        {
            TribeCenter -= new Vector2(0, UpperBounds.y - _entityManagerDesignSettings.MaxYBound);
        }
        if (LowerBounds.y < _entityManagerDesignSettings.MinYBound)
        {
            TribeCenter += new Vector2(0, _entityManagerDesignSettings.MinYBound - LowerBounds.y);
        }

        foreach (var sprite in settings.Emblems)
        {
            // The first emblem whose sprite name appears within the core synset's first word is
            // used; later matches are ignored.
            if (coreSynSet.word[0].Contains(sprite.name))
            {
                _emblem = UnityEngine.Object.Instantiate(settings.EmblemPrefab);
                _emblem.sprite = sprite;
                _emblem.transform.position = TribeCenter;
                _emblem.sortingOrder = 100;
                break;
            }
        }

        // Cached once so Show/HideEmblem skip the Unity null comparison on every call.
        _isEmblemNotNull = _emblem != null;
        HideEmblem();
    }

    public void ShowEmblem()
    {
        if (_isEmblemNotNull)
        {
            _emblem.enabled = true;
        }
    }

    public void HideEmblem()
    {
        if (_isEmblemNotNull)
        {
            _emblem.enabled = false;
        }
    }

    /// <summary>
    /// The first call creates four lines (left, top, right, bottom); later calls only move their
    /// endpoints, so Lines must hold exactly those four once created.
    /// </summary>
    public void DrawRectangle()
    {
        if (Lines.Count <= 0)
        {
            var line = VectorLine.SetLine(TribeColor, new Vector3(MinX, MinY, 0), new Vector3(MinX, MaxY, 0));
            line.SetWidth(1.0f);
            line.Draw();
            Lines.Add(line);

            line = VectorLine.SetLine(TribeColor, new Vector3(MinX, MaxY, 0), new Vector3(MaxX, MaxY, 0));
            line.SetWidth(1.0f);
            line.Draw();
            Lines.Add(line);

            line = VectorLine.SetLine(TribeColor, new Vector3(MaxX, MaxY, 0), new Vector3(MaxX, MinY, 0));
            line.SetWidth(1.0f);
            line.Draw();
            Lines.Add(line);

            line = VectorLine.SetLine(TribeColor, new Vector3(MaxX, MinY, 0), new Vector3(MinX, MinY, 0));
            line.SetWidth(1.0f);
            line.Draw();
            Lines.Add(line);
        }
        else
        {
            // Vector2 endpoints widen to Vector3 with z = 0, matching the z used when the lines
            // were created.
            Lines[0].points3[0] = new Vector2(MinX, MinY);
            Lines[0].points3[1] = new Vector2(MinX, MaxY);
            Lines[0].Draw();

            Lines[1].points3[0] = new Vector2(MinX, MaxY);
            Lines[1].points3[1] = new Vector2(MaxX, MaxY);
            Lines[1].Draw();

            Lines[2].points3[0] = new Vector2(MaxX, MaxY);
            Lines[2].points3[1] = new Vector2(MaxX, MinY);
            Lines[2].Draw();

            Lines[3].points3[0] = new Vector2(MaxX, MinY);
            Lines[3].points3[1] = new Vector2(MinX, MinY);
            Lines[3].Draw();
        }

        if (SynSetText != null)
        {
            SynSetText.enabled = true;
            // Label reads the first word with the member count, e.g. "dog(12)".
            SynSetText.text = CoreSynSet.word[0] + "(" + TribeStrength + ")";

            // Placed 0.5 world units above the outline's top centre, then converted to screen
            // space for the UI text.
            SynSetText.transform.position = RectTransformUtility.WorldToScreenPoint(_camera, 
                new Vector3((MaxX + MinX) / 2, MaxY + 0.5f));
        }

        // Density is per pixel per call, e.g. a 200 x 100 pixel area expects 0.2 painted pixels
        // each call, so speckle builds up over repeated draws.
        _texturePainter.RandomPaint(MinX, MaxX, MinY, MaxY, TribeColor, 0.00001f);
    }

    /// <summary>
    /// Uses the radius-based bounds with inclusive edges, not the member-based MinX/MaxX used for
    /// the outline.
    /// </summary>
    public bool IsInTerritory(Vector2 position)
    {
        if (position.x >= LowerBounds.x && position.x <= UpperBounds.x  &&
            position.y >= LowerBounds.y && position.y <= UpperBounds.y)
        {
            return true;
        }

        return false;
    }

    public void DestroyLines()
    {
        foreach (var line in Lines)
        {
            // VectorLine.Destroy takes a ref, and the foreach variable cannot be passed by ref,
            // hence the copy.
            var temp = line;
            VectorLine.Destroy(ref temp);
        }

        // A new empty list makes the next DrawRectangle recreate all four lines.
        Lines = new List<VectorLine>();

        SynSetText.enabled = false;
    }

    public Vector2 GetPositionInTerritory()
    {
        // Uniform within centre ± radius, so it never reaches the 0.5 margin that the bounds add.
        return new Vector2(TribeCenter.x + Random.Range(-TribeRadius.x, TribeRadius.x),
            TribeCenter.y + Random.Range(-TribeRadius.y, TribeRadius.y));
    }

    /// <summary>
    /// The emblem appears from 20 members. The radius goes to 1.2, 1.5, 1.8 and 2 times the initial
    /// value at 10, 25, 50 and 100 members, and stays unchanged below 10. After resizing, the
    /// territory is shrunk, then shifted, to stay inside the bounds, and every member is tweened
    /// over 0.5 s by the centre's shift.
    /// </summary>
    public void Join(Entity entity)
    {
        TribeEntities.Add(entity);

        if (TribeEntities.Count >= 20)
        {
            ShowEmblem();
        }

        if (TribeEntities.Count >= 100)
        {
            TribeRadius = _initialRadius * 2f;
        }
        else if (TribeEntities.Count >= 50)
        {
            TribeRadius = _initialRadius * 1.8f;
        }
        else if (TribeEntities.Count >= 25)
        {
            TribeRadius = _initialRadius * 1.5f;
        }
        else if (TribeEntities.Count >= 10)
        {
            TribeRadius = _initialRadius * 1.2f;
        }

        // Because the bounds are symmetric, subtracting the overshoot from the radius pulls that
        // edge back by the same amount, e.g. radius 1.5 overshooting by 0.3 becomes 1.2.
        if (UpperBounds.x > _entityManagerDesignSettings.MaxXBound)
        {
            TribeRadius -= new Vector2(UpperBounds.x - _entityManagerDesignSettings.MaxXBound, 0);
        }
        if (LowerBounds.x < _entityManagerDesignSettings.MinXBound)
        {
            TribeRadius -= new Vector2(_entityManagerDesignSettings.MinXBound - LowerBounds.x, 0);
        }
        if (UpperBounds.y > _entityManagerDesignSettings.MaxYBound)
        {
            TribeRadius -= new Vector2(0, UpperBounds.y - _entityManagerDesignSettings.MaxYBound);
        }
        if (LowerBounds.y < _entityManagerDesignSettings.MinYBound)
        {
            TribeRadius -= new Vector2(0, _entityManagerDesignSettings.MinYBound - LowerBounds.y);
        }

        // Saved so members can be shifted by exactly how far the clamp below moved the centre.
        var oldTribeCenter = TribeCenter;

        if (UpperBounds.x > _entityManagerDesignSettings.MaxXBound)
        {
            TribeCenter -= new Vector2(UpperBounds.x - _entityManagerDesignSettings.MaxXBound, 0);
        }
        if (LowerBounds.x < _entityManagerDesignSettings.MinXBound)
        {
            TribeCenter += new Vector2(_entityManagerDesignSettings.MinXBound - LowerBounds.x, 0);
        }
        if (UpperBounds.y > _entityManagerDesignSettings.MaxYBound)
        {
            TribeCenter -= new Vector2(0, UpperBounds.y - _entityManagerDesignSettings.MaxYBound);
        }
        if (LowerBounds.y < _entityManagerDesignSettings.MinYBound)
        {
            TribeCenter += new Vector2(0, _entityManagerDesignSettings.MinYBound - LowerBounds.y);
        }

        var differenceBetweenCenters = TribeCenter - oldTribeCenter;

        foreach (var entityEntry in TribeEntities)
        {
            // DOMove tweens toward a target computed now; positions tweens still in flight will
            // change are not included.
            entityEntry.transform.DOMove(entityEntry.transform.position + new Vector3(differenceBetweenCenters.x,
                    differenceBetweenCenters.y, 0),
                0.5f);
        }
    }

    public void Leave(Entity entity)
    {
        // Only removes the entity; radius, emblem and centre stay as they were.
        TribeEntities.Remove(entity);
    }

    public void Dissolve()
    {
        // Iterates over a copy, so the loop is unaffected if Reset changes TribeEntities.
        foreach (var element in TribeEntities.ToList())
        {
            element.Reset();
        }

        Destroy();
    }

    /// <summary>
    /// Moves the centre, clamps it into bounds, then tweens members by the shift actually applied,
    /// e.g. a move of (2, 0) clamped back by 0.5 moves members by 1.5.
    /// </summary>
    public void ChangeCenter(Vector2 move)
    {
        var oldTribeCenter = TribeCenter;

        TribeCenter += move;

        if (UpperBounds.x > _entityManagerDesignSettings.MaxXBound)
        {
            TribeCenter -= new Vector2(UpperBounds.x - _entityManagerDesignSettings.MaxXBound, 0);
        }
        if (LowerBounds.x < _entityManagerDesignSettings.MinXBound)
        {
            TribeCenter += new Vector2(_entityManagerDesignSettings.MinXBound - LowerBounds.x, 0);
        }
        if (UpperBounds.y > _entityManagerDesignSettings.MaxYBound)
        {
            TribeCenter -= new Vector2(0, UpperBounds.y - _entityManagerDesignSettings.MaxYBound);
        }
        if (LowerBounds.y < _entityManagerDesignSettings.MinYBound)
        {
            TribeCenter += new Vector2(0, _entityManagerDesignSettings.MinYBound - LowerBounds.y);
        }

        var differenceBetweenCenters = TribeCenter - oldTribeCenter;

        foreach (var entityEntry in TribeEntities)
        {
            entityEntry.transform.DOMove(entityEntry.transform.position + new Vector3(differenceBetweenCenters.x,
                    differenceBetweenCenters.y, 0),
                0.5f);
        }
    }

    /// <summary>
    /// Releases the lines, the label object and the emblem. Members are left as they are, unlike
    /// Dissolve, which resets them first.
    /// </summary>
    public void Destroy()
    {
        DestroyLines();

        UnityEngine.Object.Destroy(SynSetText.gameObject);
        if (_isEmblemNotNull)
        {
            UnityEngine.Object.Destroy(_emblem.gameObject);
        }
    }
}
