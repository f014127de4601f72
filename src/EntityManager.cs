/*
 * Runs an entity simulation. A fixed pool of factory-made entities is spawned onto a grid of
 * slots, and talking entities notify random listeners. Connect records a link between two
 * entities, optionally draws it as a line, and moves the ends between tribes keyed by a shared
 * synset. Each frame, Update ranks tribes by strength, labels the top six and hides the rest;
 * every 45 seconds, once there are ten or more tribes, it dissolves a few, favouring weaker ones.
 * Tribe colors and centers come from pools that CreateTribe draws from and ClearTribe refills, and
 * Awake reads fields that Construct sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Zenject;
using Vectrosity;
using Random = UnityEngine.Random;
using DG.Tweening.Core.Easing;

public class EntityManager : MonoBehaviour
{
    /// <summary>
    /// Creates new Entity instances; used only while Awake fills the pool.
    /// </summary>
    private Entity.Factory _entityFactory;

    #region Graphics

    private Camera _mainCamera;
    private TextMeshProUGUI _entitiesCounter;

    #endregion
    
    #region Settings
    private Settings _settings;
    private Settings.Graphic _graphicSettings;
    private Settings.Design _designSettings;
    private Entity.Settings.Graphic _entityGraphicSettings;
    private Entity.Settings.Design _entityDesignSettings;
    private RectTransform _canvas;

    #endregion
    
    #region Audio

    private AudioSource _audioSource;

    #endregion

    #region Material Properties

    /// <summary>
    /// Palette of free tribe colors: CreateTribe removes the color it takes, and ClearTribe adds
    /// back the color of a tribe it destroys.
    /// </summary>
    private List<Color> _availableTribeColor;
    /// <summary>
    /// Free spawn slots on a 50 by 40 grid; each spawn removes its slot, and once the list is
    /// empty, spawns fall back to random points.
    /// </summary>
    private List<Vector2> _possiblePosition;
    /// <summary>
    /// Free tribe centers, taken by CreateTribe and given back by ClearTribe.
    /// </summary>
    private List<Vector2> _possibleTribeCenter;
    /// <summary>
    /// Entities created but not yet spawned; they move from here to _activeEntities and are never
    /// put back by this class.
    /// </summary>
    private List<Entity> _pooledEntities;
    private List<Entity> _activeEntities;
    private List<Tribe> _tribes;
    /// <summary>
    /// Set while MakeConnections notifies listeners, so a nested call made during that loop returns
    /// without doing anything.
    /// </summary>
    private bool _makingConnections;
    /// <summary>
    /// Camera.main read at construction, used to place tribe labels and handed to each Tribe;
    /// clicks are converted with the injected _mainCamera instead.
    /// </summary>
    private Camera _camera;
    private PaintTexture _texturePainter;
    /// <summary>
    /// Time of the last tribe-death round, or of Awake; Update checks whether more than 45 seconds
    /// have passed since it.
    /// </summary>
    private float _tribeDeathCounter;

    #endregion


    [Inject]
    public void Construct(Camera mainCamera, Entity.Factory entityFactory,
        [Inject(Id = "entitiesCounter")] TextMeshProUGUI entitiesCounter,
        Settings settings, 
        Settings.Graphic graphicSettings,
        Settings.Design designSettings,
        WordNetBehaviour wordNetBehaviour,
        Entity.Settings.Graphic entityGraphicSettings,
        Entity.Settings.Design entityDesignSettings,
        [Inject(Id="canvas")]RectTransform canvas,
        PaintTexture paintTexture)
    {
        _entityFactory = entityFactory;
        _mainCamera = mainCamera;
        _entitiesCounter = entitiesCounter;
        _settings = settings;
        _graphicSettings = graphicSettings;
        _designSettings = designSettings;
        WordNetBehaviour = wordNetBehaviour;
        _entityGraphicSettings = entityGraphicSettings;
        _entityDesignSettings = entityDesignSettings;
        _canvas = canvas;
        _texturePainter = paintTexture;
        _camera = Camera.main;
        
        _audioSource = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Counts spawned entities only, not pooled ones.
    /// </summary>
    private int NumberOfEntities => _activeEntities.Count;
    public WordNetBehaviour WordNetBehaviour { get; private set; }

    public void Awake()
    {
        _tribeDeathCounter = Time.time;
        
        _availableTribeColor = _entityGraphicSettings.TribeColors.ToList();
        _pooledEntities = new List<Entity>();
        _activeEntities = new List<Entity>();
        _possiblePosition = new List<Vector2>();
        _possibleTribeCenter = new List<Vector2>();
        _tribes = new List<Tribe>();
        
        // Builds 2000 slots; x / 49f and y / 39f run from 0 to 1 inclusive, so the outer slots sit
        // exactly on the bounds inset by 0.05. With MinXBound -8 and MaxXBound 8, x = 0 gives
        // -7.95 and x = 49 gives 7.95.
        for (int x = 0; x < 50; x++)
            for (int y = 0; y < 40; y++)
            {
                var minX = _designSettings.MinXBound + 0.05f;
                var maxX = _designSettings.MaxXBound - 0.05f;
                var minY = _designSettings.MinYBound + 0.05f;
                var maxY = _designSettings.MaxYBound - 0.05f;
                _possiblePosition.Add(new Vector2(x / 49f * (maxX - minX) + minX, y / 39f * (maxY - minY) + minY));
            }
        
        // Eleven candidate tribe centers, each a fixed point jittered by up to 1.5 on both axes,
        // so layouts differ between runs.
        _possibleTribeCenter.Add(new Vector2(-6f, -2f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));
        _possibleTribeCenter.Add(new Vector2(6f, -2f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));
        _possibleTribeCenter.Add(new Vector2(-6f, 2f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));
        _possibleTribeCenter.Add(new Vector2(6f, 2f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));

        _possibleTribeCenter.Add(new Vector2(-3f, -2.5f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));
        _possibleTribeCenter.Add(new Vector2(3f, -2.5f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));
        _possibleTribeCenter.Add(new Vector2(3f, 2.5f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));
        _possibleTribeCenter.Add(new Vector2(-3f, 2.5f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));

        _possibleTribeCenter.Add(new Vector2(-6.5f, 0f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));
        _possibleTribeCenter.Add(new Vector2(6.5f, 0f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));

        _possibleTribeCenter.Add(new Vector2(0f, 0f) + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-1.5f, 1.5f)));

        // The whole pool is created up front and parked beyond the max bounds; later spawns only
        // move these entities.
        for (var i = 0; i < _settings.TotalEntities; i++)
        {
            CreateEntity(_designSettings.MaxXBound+10f, _designSettings.MaxYBound+10f);
        }
        
        // The coroutine is started once here; the other strategies are handled in Update.
        if (_designSettings.SpawningStrategy == SpawningStrategies.EveryFewSeconds)
            StartCoroutine(SpawnEveryFewSeconds());
        
        if (_graphicSettings.ShowEntityCounter)
        {
            _entitiesCounter.color = _graphicSettings.EntityCounterColor;
            _entitiesCounter.enabled = true;
        }
        else
        {
            _entitiesCounter.enabled = false;
        }

        for (var i = 0; i < _settings.StartWithEntities; i++)
        {
            SpawnEntityFromPool();
            // Stops early when StartWithEntities exceeds TotalEntities.
            if (_pooledEntities.Count <= 0) break;
        }

        // The cast avoids integer division: 30 starting entities out of 100 give volume 0.3. After
        // this, SpawnEntityFromPool keeps the volume equal to the active share.
        _audioSource.volume = (float)_settings.StartWithEntities / _settings.TotalEntities;
    }

    private void Start()
    {
        // Paints the background once, with a fresh random color per run if enabled.
        _texturePainter.PaintBackground(_graphicSettings.RandomizeBackgroundColor ? new Color(Random.Range(0f, 1f), Random.Range(0f, 1f),  Random.Range(0f, 1f)) : _graphicSettings.BackgroundColor);
        _texturePainter.ApplyTexture();
    }

    public void Update()
    {
        // Strongest first; a tribe's position in this list is its rank.
        var rankedTribes = _tribes.OrderByDescending(x => x.TribeStrength).ToList();
        var counter = 0;
        foreach (var tribe in rankedTribes)
        {
            // Only the top six tribes show labels; 6 - counter passes 6 for the strongest down to
            // 1 for the sixth.
            if (counter < 6)
            {
                int i = 0;
                // Within a shown tribe, the six entities with the most connections get their text
                // updated, and the rest are hidden with the same rank value.
                foreach (var entity in tribe.TribeEntities.OrderByDescending(x => x.ConnectedTo.Count))
                {
                    if (i < 6)
                        entity.UpdateText(6-counter);
                    else
                        entity.HideText(6-counter);
                    i++;
                }
            }
            else
            {
                // Tribes ranked seventh or lower lose their lines, and every member's text is
                // hidden with -1 as the rank.
                tribe.DestroyLines();
                foreach (var entity in tribe.TribeEntities)
                {
                    entity.HideText(-1);
                }
            }
            counter++;
        }
        
        // Applies the painter's texture every frame, before this frame's rectangles are drawn
        // further down.
        _texturePainter.ApplyTexture();
        
        /*
         * Tribe Death
         */
        if (rankedTribes.Count >= 10 && Time.time - _tribeDeathCounter > 45f)
        {
            // Cumulative weights give the tribe at index x a weight of x + 1, so weaker tribes,
            // which come later in the list, are likelier to die. With 10 tribes the totals are 1,
            // 3, 6, 10, ... 55.
            List<int> cumulativeWeights = new List<int>();
            int totalWeight = 0;
            for (int x = 0; x < rankedTribes.Count; x++)
            {
                totalWeight += x+1;
                cumulativeWeights.Add(totalWeight);
            }

            // Kills 5% of all tribes, rounded up: 10 tribes give 1, and 21 give 2.
            var tribesToKill = Mathf.CeilToInt(_tribes.Count * 0.05f);

            List<Tribe> tribesDead = new List<Tribe>();
            for (int i = 0; i < tribesToKill; i++)
            {
                // The upper limit is exclusive, so the draw lies in 0..totalWeight-1 and always maps
                // to an existing index.
                int killLevel = Random.Range(0, totalWeight);

                // BinarySearch returns the index on an exact hit, or the complement of the first
                // larger total on a miss. With 10 tribes, a draw of 1 hits index 0, while a draw
                // of 50 misses, yields ~9 and picks the weakest tribe. Index 0 gets only draws 0
                // and 1; index 9 gets 46 to 54.
                var position = cumulativeWeights.BinarySearch(killLevel);
                //Take the complement of the bitwise negation if item not found
                if (position < 0)
                {
                    position = ~position;
                }

                
                tribesDead.Add(rankedTribes[position]);
            }

            // The same tribe can be drawn twice, so each is dissolved once.
            foreach (var tribe in tribesDead.Distinct().ToList())
            {
                tribe.Dissolve();
                ClearTribe(tribe);
                // Taken out of the ranking so dissolved tribes are not drawn below.
                rankedTribes.Remove(tribe);
            }

            // The timer resets only after a round has run, so rounds are at least 45 seconds
            // apart.
            _tribeDeathCounter = Time.time;
        }
        
        
        // Keeps the six strongest, then reverses them so rectangles are drawn from the sixth
        // strongest up to the strongest.
        rankedTribes = rankedTribes.Take(6).ToList();

        rankedTribes.Reverse();

        foreach (var tribe in rankedTribes)
        {
            tribe.DrawRectangle();
        }

        // EveryFewSeconds has no case here because its coroutine was started in Awake.
        switch (_designSettings.SpawningStrategy)
        {
            case SpawningStrategies.SpawnEveryFrame:
                SpawnEntityFromPool();
                break;
            case SpawningStrategies.SpawnOnClick:
                if (Input.GetMouseButtonDown(0))
                {
                    if (_designSettings.SpawnOnMousePosition)
                    {
                        // The Vector3 from ScreenToWorldPoint converts to a Vector2, dropping z.
                        SpawnEntityFromPool(_mainCamera.ScreenToWorldPoint(Input.mousePosition));
                    }
                    else
                    {
                        SpawnEntityFromPool();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Loops with no end condition; once the pool is empty, each pass only refreshes the volume. A
    /// randomized wait comes from float Random.Range, which includes both the min and max interval.
    /// </summary>
    private IEnumerator SpawnEveryFewSeconds()
    {
        while (true)
        {
            SpawnEntityFromPool();
            if (_designSettings.RandomizeSpawnIntervals)
            {
                yield return new WaitForSeconds(Random.Range(_designSettings.MinSpawnInterval, _designSettings.MaxSpawnInterval));
            }
            else
            {
                yield return new WaitForSeconds(_designSettings.SpawnInterval);
            }
        }
    }

    /// <summary>
    /// Builds a two-point Vectrosity line between the entities' current positions, with a random or
    /// fixed color, and draws it; Connect passes the returned line to both ends.
    /// </summary>
    private VectorLine DrawLineBetween(Entity entityA, Entity entityB)
    {
        var line = VectorLine.SetLine(_graphicSettings.RandomizeLineColor ? new Color(Random.Range(0f, 1f), Random.Range(0f, 1f),  Random.Range(0f, 1f)) : _graphicSettings.LineColor, new Vector3[2]
        {
            entityA.transform.position,
            entityB.transform.position
        });
        line.SetWidth(_graphicSettings.LineWidth);
        line.Draw();

        return line;
    }

    

    /// <summary>
    /// Draws ListenersPerTalk random active entities with replacement and lets each distinct one
    /// respond to entity's word. Duplicates, the talker itself and entities already connected to it
    /// are skipped, so fewer may be notified. GetRandom needs at least one active entity.
    /// </summary>
    public void MakeConnections(Entity entity, string word)
    {
        if (!_makingConnections)
        {
            _makingConnections = true;
            var possiblePairs = new List<Entity>();
            for (var i = 0; i < _designSettings.ListenersPerTalk; i++)
            {
                possiblePairs.Add(_activeEntities.GetRandom());
            }
        
            foreach (var listener in possiblePairs.Distinct())
            {
                if (listener == entity) continue;
                if (entity.IsConnectedTo(listener)) continue;
                
                listener.OnOtherEntityTalked(entity, word);
            }

            _makingConnections = false;
        }
    }

    /// <summary>
    /// Draws the link, decides tribe membership from which ends already belong to a tribe and how
    /// strong this link is compared to their current tie, then records it on both ends.
    /// </summary>
    public void Connect(Entity entityA, Entity entityB, float connectionStrength, SynSet leastCommonSynSet, string connectionWordA, string connectionWordB)
    {
        if (entityA == entityB) return;
        if (entityA.IsConnectedTo(entityB)) return;

        // The counter is refreshed before this link changes any tribe, so it shows the state as of
        // the previous link.
        if (_graphicSettings.ShowEntityCounter)
        {
            _entitiesCounter.text = "Entities: " + NumberOfEntities;

            if (_tribes.Count > 0)
            {
                _entitiesCounter.text += "\nTribes: " + _tribes.Count;

                var highest = _tribes.OrderByDescending(x => x.TribeStrength).First();
                _entitiesCounter.text += $"\nTribe {highest.TribeColor}: {highest.TribeStrength}";
            }
        }

        
        VectorLine line;
        // With UseLines off, both ends record a null line.
        if (_settings.UseLines)
        {
            line = DrawLineBetween(entityA, entityB);
        }
        else
        {
            line = null;
        }
       
        // An existing tribe whose CoreSynSet equals this link's synset is reused instead of making
        // a second one.
        Tribe baseTribe = null;
        foreach (var tribe in _tribes)
        {
            if (tribe.CoreSynSet == leastCommonSynSet)
            {
                baseTribe = tribe;
                break;
            }
        }
        
        // Two free entities always form or join a tribe, whatever the strength. When both ends
        // already share a tribe, no branch below applies and only the link is recorded.
        if (!entityA.InATribe && !entityB.InATribe)
        {
            entityA.UpdateText(connectionWordA);
            entityB.UpdateText(connectionWordB);
            
            if (baseTribe == null)
            {
                CreateTribe(entityA, entityB, leastCommonSynSet);
            }
            else
            {
                entityA.JoinTribe(baseTribe);
                entityB.JoinTribe(baseTribe);
            }
        }
        else if (!entityA.InATribe && entityB.InATribe)
        {
            // A free A joins B's tribe only when the link's synset passes IsHyponymOf against that
            // tribe's core synset; strength is not compared.
            if (WordNetBehaviour.IsHyponymOf(leastCommonSynSet, entityB.CurrentTribe.CoreSynSet))
            {
                entityA.UpdateText(connectionWordA);
                entityA.JoinTribe(entityB.CurrentTribe);
            }
        }
        else if (entityA.InATribe && !entityB.InATribe)
        {
            // With B free, the link counts only if it beats A's current tie, and no IsHyponymOf
            // check is made. For example, a tie of 0.4 and a link of 0.6 move A and B into a tribe
            // for this synset.
            if (entityA.TribeConnectionStrength < connectionStrength)
            {
                entityA.UpdateText(connectionWordA);
                entityB.UpdateText(connectionWordB);
                
                if (baseTribe == null)
                {
                    CreateTribe(entityA, entityB, leastCommonSynSet);
                }
                else
                {
                    // Read before JoinTribe so the tribe A was in can be cleared afterwards.
                    var oldTribe = entityA.CurrentTribe;
                    entityA.JoinTribe(baseTribe);
                    entityB.JoinTribe(baseTribe);
                    ClearTribe(oldTribe);
                }
            }
        }
        else if (entityA.InATribe && entityB.InATribe && entityA.CurrentTribe != entityB.CurrentTribe)
        {
            // Both ends need weaker current ties than this link to regroup them together.
            // Otherwise, the end with the weaker tie may switch to the other's tribe if the synset
            // passes IsHyponymOf.
            if (entityA.TribeConnectionStrength < connectionStrength && entityB.TribeConnectionStrength < connectionStrength)
            {
                entityA.UpdateText(connectionWordA);
                entityB.UpdateText(connectionWordB);
                
                if (baseTribe == null)
                {
                    CreateTribe(entityA, entityB, leastCommonSynSet);
                }
                else
                {
                    var entityATribe = entityA.CurrentTribe;
                    var entityBTribe = entityB.CurrentTribe;
                    entityA.JoinTribe(baseTribe);
                    entityB.JoinTribe(baseTribe);
                    // Both old tribes are cleared after the joins, so one left with one or no
                    // members is dismantled.
                    ClearTribe(entityATribe);
                    ClearTribe(entityBTribe);
                }
            }
            else if (entityA.TribeConnectionStrength < connectionStrength)
            {
                if (WordNetBehaviour.IsHyponymOf(leastCommonSynSet, entityB.CurrentTribe.CoreSynSet))
                {
                    var oldTribe = entityA.CurrentTribe;
                    
                    entityA.JoinTribe(entityB.CurrentTribe);
                    
                    ClearTribe(oldTribe);
                    
                    entityA.UpdateText(connectionWordA);
                }
            }
            else if (entityB.TribeConnectionStrength < connectionStrength)
            {
                if (WordNetBehaviour.IsHyponymOf(leastCommonSynSet, entityA.CurrentTribe.CoreSynSet))
                {
                    var oldTribe = entityB.CurrentTribe;
                    
                    entityB.JoinTribe(entityA.CurrentTribe);
                    
                    ClearTribe(oldTribe);

                    entityB.UpdateText(connectionWordB);
                }
            }
        }

        // Recorded after the tribe checks, so that each end's tie there is its strongest before
        // this link. Index 0 and 1 tell each end which side of the shared line it holds.
        entityA.ConnectTo(entityB, line, 0, connectionStrength, leastCommonSynSet, connectionWordA);
        entityB.ConnectTo(entityA, line, 1, connectionStrength, leastCommonSynSet, connectionWordB);
    }

    private void CreateTribe(Entity entityA, Entity entityB, SynSet leastCommonSynSet)
    {
        Color tribeColor;
        // Colors are taken from the palette without reuse while it lasts, then made at random.
        if (_availableTribeColor.Count > 0)
        {
            tribeColor = _availableTribeColor.GetRandom();
            _availableTribeColor.Remove(tribeColor);
        }
        else
        {
            tribeColor = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        }

        Vector2 tribeCenter;
        if (_possibleTribeCenter.Count > 0)
        {
            tribeCenter = _possibleTribeCenter.GetRandom();
        }
        else
        {
            tribeCenter = RandomPointInScreen();
        }
        // Removing the chosen center keeps it out of later picks until ClearTribe returns it; a
        // random fallback point is not in the list, so nothing is removed.
        if (_possibleTribeCenter.Contains(tribeCenter))
            _possibleTribeCenter.Remove(tribeCenter);
        
        var synSetText = Instantiate(_settings.SynSetTextPrefab, _canvas);
        var tribe = new Tribe(tribeColor, tribeCenter, leastCommonSynSet, synSetText, _camera, _texturePainter, _designSettings, _settings);

        // Previous tribes are read before the joins change membership, and cleared only after the
        // new tribe is in _tribes.
        var entityATribe = entityA.CurrentTribe;
        var entityBTribe = entityB.CurrentTribe;
        
        entityA.JoinTribe(tribe);
        entityB.JoinTribe(tribe);
        
        _tribes.Add(tribe);
        
        ClearTribe(entityATribe);
        ClearTribe(entityBTribe);
        
        // The label sits at the screen point of half the tribe's MaxX, just above its MaxY, and
        // shows the synset's first word in the tribe color.
        synSetText.rectTransform.position = RectTransformUtility.WorldToScreenPoint(_camera, new Vector3(tribe.MaxX/2f, tribe.MaxY+0.1f));
        synSetText.text = leastCommonSynSet.word[0];
        synSetText.color = tribe.TribeColor;
    }

    /// <summary>
    /// A uniform point inside the bounds, inset by 0.3 on every side.
    /// </summary>
    public Vector2 RandomPointInScreen() => new Vector2(Random.Range(_designSettings.MinXBound+.3f, _designSettings.MaxXBound-.3f), Random.Range(_designSettings.MinYBound+.3f, _designSettings.MaxYBound-.3f));
    /// <summary>
    /// Dismantles a tribe that has become too small; null is ignored, so callers can pass an
    /// entity's previous tribe even when it had none. Tribes with more than one member are left
    /// alone.
    /// </summary>
    private void ClearTribe(Tribe tribe)
    {
        if (tribe != null)
        {
            // A single remaining member is sent out with LeaveTribe(true).
            if (tribe.TribeStrength == 1)
                tribe.TribeEntities[0].LeaveTribe(true);

            // Checked after the leave above, so if that leave brings strength to 0, the tribe goes
            // in the same call, returning its color and center to the pools.
            if (tribe.TribeStrength == 0)
            {
                _availableTribeColor.Add(tribe.TribeColor);
                _possibleTribeCenter.Add(tribe.TribeCenter);
                _tribes.Remove(tribe);

                tribe.Destroy();
            }
        }
    }

    private bool InScreen(Vector2 position)
    {
        // Bounds are inclusive on all four sides.
        if (position.x >= _designSettings.MinXBound && position.x <= _designSettings.MaxXBound &&
            position.y >= _designSettings.MinYBound && position.y <= _designSettings.MaxYBound)
        {
            return true;
        }
        return false;
    }
    
    private void CreateEntity(float x, float y)
    {
        CreateEntity(new Vector2(x, y));
    }

    private void CreateEntity(Vector2 position)
    {
        // Names carry a random number from 0 to 99999, which can repeat. The entity receives this
        // object's transform and goes to the pool, not onto the screen.
        var entity = _entityFactory.Create();
        entity.name = "Entity " + Random.Range(0, 100000);
        
        entity.Initialize(position, transform);
        _pooledEntities.Add(entity);
    }

    private void SpawnEntityFromPool()
    {
        // Takes a free grid slot at random while any remain, so the first 2000 spawns never share
        // a slot; after that, positions are uniform over the full bounds. The volume below is
        // refreshed even when the pool is empty.
        if (_pooledEntities.Count > 0)
        {
            if (_possiblePosition.Count > 0)
            {
                var randomIndex = Random.Range(0, _possiblePosition.Count);
                
                var randomPosition = _possiblePosition[randomIndex];
                
                SpawnEntityFromPool(randomPosition);
                
                // randomIndex is still valid here because the spawn does not touch
                // _possiblePosition.
                _possiblePosition.RemoveAt(randomIndex);
            }
            else
            {
                Vector2 randomPosition = new Vector2(Random.Range(_designSettings.MinXBound, _designSettings.MaxXBound),
                    Random.Range(_designSettings.MinYBound, _designSettings.MaxYBound));
                
                SpawnEntityFromPool(randomPosition);
            }
            
        }
        _audioSource.volume = (float)_activeEntities.Count / _settings.TotalEntities;
    }

    private void SpawnEntityFromPool(Vector2 position)
    {
        // Moves a random pooled entity to the active list and activates it at the position; the
        // pool must not be empty.
        var entity = _pooledEntities.GetRandom();
        _activeEntities.Add(entity);
        _pooledEntities.Remove(entity);
        entity.Activate(position);
    }
    
    [System.Serializable]
    public class Settings
    {
        public bool UseLines;
        /// <summary>
        /// Size of the pool created in Awake, and the divisor for audio volume.
        /// </summary>
        public int TotalEntities;
        /// <summary>
        /// Entities spawned in Awake, capped by the pool size.
        /// </summary>
        public int StartWithEntities;

        public TextMeshProUGUI SynSetTextPrefab;
        public SpriteRenderer EmblemPrefab;
        public Sprite[] Emblems;

        [System.Serializable]
        public class Graphic
        {
            [Header("Line Settings")]
            public float LineWidth;
            public Color LineColor;
            public bool RandomizeLineColor;
            
            [Header("Background Settings")]
            public Color BackgroundColor;
            public bool RandomizeBackgroundColor;

            [Header("UI Settings")]
            public bool ShowEntityCounter;
            public Color EntityCounterColor;
        }

        [System.Serializable]
        public class Design
        {
            [Header("Screen Bounds")]
            public float MinXBound;
            public float MaxXBound;
            public float MinYBound;
            public float MaxYBound;

            [Header("Spawning Strategy")]
            public SpawningStrategies SpawningStrategy;

            [Header("Spawn Every X Seconds")] 
            public float SpawnInterval;
            public bool RandomizeSpawnIntervals;
            public float MinSpawnInterval;
            public float MaxSpawnInterval;

            [Header("Spawn On Click")]
            public bool SpawnOnMousePosition;

            [Header("Connecting Strategies")] 
            public ConnectingTimeStrategies ConnectingTimeStrategy;
            public ConnectingStrategies ConnectingStrategies;
            
            [Header("Connect Every X Seconds")] 
            public float ConnectionInterval;
            public bool RandomizeConnectionIntervals;
            public float MinConnectionInterval;
            public float MaxConnectionInterval;
            
            [Header("Connect On Click")] 
            public bool UseRightMouseButton;

            /// <summary>
            /// Random draws per talk in MakeConnections; duplicates collapse, so this is an upper
            /// limit on listeners.
            /// </summary>
            public int ListenersPerTalk;
        }
    }
}

public static class ListExtensions 
{
    public static void AddIfNotNull<T>(this List<T> list, T item)
    {
        if (item != null)
            list.Add(item);
    }
    
    /// <summary>
    /// Removes items whose runtime type is exactly T1, so subclasses of T1 stay. Walking backwards
    /// keeps RemoveAt from skipping the next item; the same list is returned, changed in place.
    /// </summary>
    public static List<T> FilterOut<T, T1>(this List<T> list)
    {
        for (var i = list.Count - 1; i >= 0; i--)
            if (list[i].GetType() == typeof(T1))
                list.RemoveAt(i);
        return list;
    }
    
    public static List<T> RemoveNull<T>(this List<T> list)
    {
        // Same backward removal, for null entries.
        for (var i = list.Count - 1; i >= 0; i--)
            if (list[i] == null)
                list.RemoveAt(i);
        return list;
    }

    public static void Remove<T>(this List<T> list, List<T> listToRemove)
    {
        // Removes only the first match for each entry in listToRemove.
        foreach (var t in listToRemove)
        {
            list.Remove(t);
        }
    }

    public static T GetRandom<T>(this List<T> list)
    {
        // Integer Random.Range excludes the upper limit, so the index runs from 0 to Count - 1; an
        // empty list throws.
        return list[Random.Range(0, list.Count)];
    }
}
