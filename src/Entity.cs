/*
 * Drives one word-speaking entity: after Initialize and Activate, Update calls Talk at random
 * intervals, which hands a random vocabulary noun to the EntityManager. OnOtherEntityTalked
 * compares a heard word with this entity's own nouns and, when WordNet similarity reaches
 * LikeabilityFloor, asks the manager to connect the pair. Connections live in ConnectedTo, keyed
 * by partner, and this entity rewrites its endpoint of each shared line while it moves. Tribe
 * membership sets colour, label and target position, and an entity that talks ten times outside a
 * tribe resets its words and drifts elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;
using Vectrosity;
using Zenject;
using Random = UnityEngine.Random;

public class Entity : MonoBehaviour
{
   /// <summary>
   /// Inspector tuning values; the nested groups are injected separately in Construct.
   /// </summary>
   [Serializable]
   public class Settings
   {
      public GameObject EntityPrefab;
 
      [Serializable]
      public class Animation
      {
         [Header("Spawning Animation Settings")]
         public float DefaultSize;
         public float SpawnDuration;
         public DG.Tweening.Ease SpawnEase;
         public float OuterCircleMaximumSize;
         public float OuterCircleSpawnDuration;
         public DG.Tweening.Ease OuterCircleSpawnEase;
         [Header("Movement Animation Settings")]
         public float MovementDuration;
         public DG.Tweening.Ease MovementEase;
      }
      
      [Serializable]
      public class Graphic
      {
         [Header("Entity Settings")]
         public Color BaseEntityColor;
         public Sprite[] EntitySprites;    
         public bool RandomizeEntityColor;
         [Header("Outer Settings")]
         public Color BaseOuterCircleColor;
         public Sprite OuterCircleSprite;
         public bool RandomizeOuterCircleColor;
         [Header("Tribe Colors")]
         public Color[] TribeColors;
      }

      [Serializable]
      public class Design
      {
         [Header("Vocabulary Settings")] 
         public int InitialVocabularySize;
         /// <summary>
         /// Minimum similarity, inclusive, that a heard word must reach against one vocabulary noun
         /// for CheckForConnection to connect.
         /// </summary>
         public float LikeabilityFloor;
         /// <summary>
         /// Lower bound of the talk interval; each interval is drawn from this value up to ten
         /// times it, so 2 gives 2 to 20 seconds.
         /// </summary>
         public float TalkEveryXSeconds;
      }
   }

   /// <summary>
   /// Creating through this factory injects the new entity, which runs Construct before Initialize.
   /// </summary>
   public class Factory : PlaceholderFactory<Entity>
   {
   }

   private SpriteRenderer _spriteRenderer;
   private SpriteRenderer _outerCircleSpriteRenderer;
   private Settings.Animation _animationSettings;
   private Settings.Graphic _graphicSettings;
   private Settings.Design _designSettings;
   private EntityManager.Settings _entityManagerSettings;
   private EntityManager _entityManager;
   private WordNetBehaviour _wordNetBehaviour;
   private RectTransform _canvas;     

   /// <summary>
   /// ConnectedTo is created here, so every connection member depends on injection having run; the
   /// sprite renderer comes from this same GameObject.
   /// </summary>
   [Inject]
   private void Construct([Inject(Id = "circleOut")] SpriteRenderer circleOut,
      [Inject(Id = "canvas")] RectTransform canvas, 
      Settings.Animation animationSettings, 
      Settings.Graphic graphicSettings,
      Settings.Design designSettings,
      EntityManager.Settings entityManagerSettings, 
      EntityManager entityManager, 
      WordNetBehaviour wordNetBehaviour)
   {
      _animationSettings = animationSettings;
      _graphicSettings = graphicSettings;
      _outerCircleSpriteRenderer = circleOut;
      ConnectedTo = new Dictionary<Entity, Connection>();
      _entityManagerSettings = entityManagerSettings;
      _spriteRenderer = GetComponent<SpriteRenderer>();
      _designSettings = designSettings;
      _entityManager = entityManager;
      _wordNetBehaviour = wordNetBehaviour;
      _canvas = canvas;
   }

   public Color CurrentColor => _spriteRenderer.color;

   /// <summary>
   /// Sums partner positions and divides by their count, dropping z; with no connections this is
   /// zero divided by zero, giving NaN components.
   /// </summary>
   public Vector2 ConnectionCenter => ConnectedTo.Keys.Aggregate(Vector3.zero, (current, entity) => current + entity.transform.position) / ConnectedTo.Count;

   public Tribe CurrentTribe { get; private set; }

   public bool InATribe => CurrentTribe != null;

   /// <summary>
   /// Component-wise sum of partner colours over their count; e.g. red and blue partners give RGB
   /// (0.5, 0, 0.5). With no partners it divides by zero.
   /// </summary>
   public Color AverageColor => ConnectedTo.Keys.Aggregate(Color.black, (current, entity) => current + entity.CurrentColor) / ConnectedTo.Count;

   public bool IsConnectedTo(Entity entity) => ConnectedTo.Keys.ToList().Contains(entity);

   /// <summary>
   /// Strongest link strength; Max throws InvalidOperationException when there are no connections.
   /// </summary>
   public float TribeConnectionStrength => ConnectedTo.Values.ToList().Max(x => x.Strength);

   public Dictionary<Entity, Connection> ConnectedTo { get; private set; }
   public List<string> Vocabulary { get; private set; }
   public bool IsActive { get; private set; }

   public TextMeshProUGUI Text { get; private set; }

   /// <summary>
   /// Clears the tribe colour and text, replaces every word and restarts the talk count, then
   /// drifts to a random spot over 2 to 5 seconds. Connections stay, and their lines follow it.
   /// </summary>
   public void Reset()
   {
      // From Talk this runs only outside a tribe, so LeaveTribe returns at once and neither
      // repaint nor label hiding happens.
      LeaveTribe(true);
      CreateVocabulary();
      _timesTalked = 0;
      // While set, Update rewrites line endpoints every frame until the tween completes.
      _isMoving = true;
      transform.DOMove(_entityManager.RandomPointInScreen(), Random.Range(2f, 5f)).OnComplete(() => { UpdateLines(); _isMoving = false; });
   }

   /// <summary>
   /// Sets looks and hidden state only; the entity stays inactive at zero scale until Activate
   /// scales it up and starts talking.
   /// </summary>
   public void Initialize(Vector2 position, Transform parent)
   {
      _camera = Camera.main;
      _spriteRenderer.sprite = _graphicSettings.EntitySprites[Random.Range(0, _graphicSettings.EntitySprites.Length)];
      _outerCircleSpriteRenderer.sprite = _graphicSettings.OuterCircleSprite;
      _spriteRenderer.color = _graphicSettings.RandomizeEntityColor
         ? new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f))
         : _graphicSettings.BaseEntityColor;
      _outerCircleSpriteRenderer.color = _graphicSettings.RandomizeOuterCircleColor
         ? new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f))
         : _graphicSettings.BaseOuterCircleColor;
      transform.localScale = Vector3.zero;
      transform.position = position;
      transform.SetParent(parent);
      CreateVocabulary();
      IsActive = false;
      // Each entity owns one label under the canvas, hidden until UpdateText(int) shows it.
      Text = Instantiate(_entityManagerSettings.SynSetTextPrefab, _canvas);
      Text.enabled = false;
   }
   
   public void UpdateText(string word)
   {
      Text.text = word;
      // Positions the label just above the entity in screen space via the cached camera, yet keeps
      // it hidden.
      Text.rectTransform.position = RectTransformUtility.WorldToScreenPoint(_camera, new Vector3(transform.position.x, transform.position.y + 0.05f));
      Text.enabled = false;
      Text.rectTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
   }

   /// <summary>
   /// Needs a tribe, since it reads CurrentTribe.TribeColor; it also sets the sprite's sorting
   /// order.
   /// </summary>
   public void UpdateText(int orderInLayer)
   {
      Text.color = CurrentTribe.TribeColor;
      Text.enabled = true;
      Text.rectTransform.position = RectTransformUtility.WorldToScreenPoint(_camera, new Vector3(transform.position.x + 0.5f, transform.position.y + 0.25f));
      _spriteRenderer.sortingOrder = orderInLayer;
   }

   public void Activate(Vector2 position)
   {
      transform.position = position;
      AnimateSpawn();
      _nextTalkIn = Random.Range(_designSettings.TalkEveryXSeconds, _designSettings.TalkEveryXSeconds * 10);
      // Stamping the time now makes the first talk come one full interval after activation.
      _lastTalked = Time.time;
      IsActive = true;
   }
   
   private void CreateVocabulary()
   {
      // A fresh list each call, holding InitialVocabularySize nouns.
      Vocabulary = new List<string>();

      for (int i = 0; i < _designSettings.InitialVocabularySize; i++)
      {
         Vocabulary.Add(_wordNetBehaviour.GetRandomWord(POS.Noun));
      }
   }
   
   private CustomSampler _sampler;
   private float _nextTalkIn;

   /// <summary>
   /// Draws the next interval first, then may play the ring, broadcasts a random noun through the
   /// manager and records the time.
   /// </summary>
   private void Talk()
   {
      _timesTalked++;
      _nextTalkIn = Random.Range(_designSettings.TalkEveryXSeconds, _designSettings.TalkEveryXSeconds * 10);
      // Integer Random.Range excludes its max, so values are 0 to 3 and only 0 passes: a
      // one-in-four chance.
      if (Random.Range(0, 4) < 1)
      {
         AnimateOutsideCircle();
      }
      var word = Vocabulary.GetRandom();
      _entityManager.MakeConnections(this, word);
      _lastTalked = Time.time;
      // Ten talks without joining a tribe start the entity over, and Reset sets the count back to
      // zero; tribe members keep counting with no reset.
      if (_timesTalked >= 10 && !InATribe)
      {
         Reset();
      }
   }

   public void ChangeColor(Color color)
   {
      _spriteRenderer.color = color;
   }
   
   private void AnimateSpawn()
   {
      transform.DOScale(_animationSettings.DefaultSize, _animationSettings.SpawnDuration).SetEase(_animationSettings.SpawnEase);
   }

   private void AnimateOutsideCircle()
   {
      // Restarts from zero scale and full opacity, then grows over the spawn duration while fading
      // in half that time; a 1 s duration leaves it invisible after 0.5 s while still growing.
      _outerCircleSpriteRenderer.transform.localScale = Vector3.zero;
      var color = _outerCircleSpriteRenderer.color;
      color = new Color(color.r, color.g, color.b, 1f);
      _outerCircleSpriteRenderer.color = color;
      _outerCircleSpriteRenderer.transform.DOScale(_animationSettings.OuterCircleMaximumSize, _animationSettings.OuterCircleSpawnDuration).SetEase(_animationSettings.OuterCircleSpawnEase);
      _outerCircleSpriteRenderer.DOFade(0, _animationSettings.OuterCircleSpawnDuration * 0.5f);
   }

   private bool _isMoving;
   private bool _isTalking;
   private float _lastTalked;
   private Camera _camera;
   private int _timesTalked;

   private void Update()
   {
      // Nothing runs before Activate.
      if (!IsActive) return;
      // Line endpoints are refreshed only while a move tween runs.
      if (_isMoving) UpdateLines();
      // Checked once a frame, so at most one talk per frame, measured from the last talk.
      if (Time.time - _lastTalked >= _nextTalkIn)
         Talk();
   }

   public void TakeAverageColor()
   {
      _spriteRenderer.color = AverageColor;
   }

   /// <summary>
   /// Stops any running move, pins line endpoints where it stopped, then tweens to a territory
   /// point; transform.DOKill ends every tween on this transform, including scale tweens from spawn
   /// or ConnectTo.
   /// </summary>
   public void MoveTowardsTribeCenter()
   {
      if (_isMoving)
      {
         transform.DOKill();
         UpdateLines();
      }
      _isMoving = true;
      transform.DOKill();
      transform.DOMove(CurrentTribe.GetPositionInTerritory(), _animationSettings.MovementDuration).SetEase(_animationSettings.MovementEase).OnComplete(() => { UpdateLines(); _isMoving = false; });
   }

   /// <summary>
   /// Order matters: LeaveTribe takes it out of the old tribe, and CurrentTribe must be set before
   /// MoveTowardsTribeCenter reads the territory.
   /// </summary>
   public void JoinTribe(Tribe tribe)
   {
      // Called without paint, so no fade to white is started before the new colour tween.
      LeaveTribe();
      tribe.Join(this);
      CurrentTribe = tribe;
      _spriteRenderer.DOKill();
      _spriteRenderer.DOColor(tribe.TribeColor, _animationSettings.MovementDuration);            
      MoveTowardsTribeCenter();
   }

   /// <summary>
   /// With paint, fades to white and hides the label; otherwise colour and label stay as they are.
   /// </summary>
   public void LeaveTribe(bool paint = false)
   {
      if (!InATribe) return;
      CurrentTribe.Leave(this);
      CurrentTribe = null;
      if (paint)
      {
         _spriteRenderer.DOKill();
         _spriteRenderer.DOColor(Color.white, _animationSettings.MovementDuration);
         Text.enabled = false;
      }
   }

   public void ConnectTo(Entity entity, VectorLine connectionLine, int pointIndexInLine, float connectionStrength, SynSet leastCommonSynSet, string connectionWord)
   {
      // Dictionary.Add throws ArgumentException if this partner is already connected.
      ConnectedTo.Add(entity, new Connection(connectionLine, pointIndexInLine, connectionStrength, leastCommonSynSet, connectionWord));
      // Scale by count: 2 to 4 give 1.3 times, 1 and 5 to 9 give 1.5 times, 10 to 49 give 1.8
      // times, 50 to 99 give 2 times, 100 to 999 give 3 times, and 1000 or more leave it
      // unchanged.
      if (ConnectedTo.Count > 1 && ConnectedTo.Count < 5)
      {
         transform.DOScale(_animationSettings.DefaultSize * 1.3f, 1f).SetEase(Ease.InElastic);
      }
      else if (ConnectedTo.Count < 10)
      {
         transform.DOScale(_animationSettings.DefaultSize * 1.5f, 1f).SetEase(Ease.InElastic);
      }
      else if (ConnectedTo.Count < 50)
      {
         transform.DOScale(_animationSettings.DefaultSize * 1.8f, 1f).SetEase(Ease.InElastic);
      }
      else if (ConnectedTo.Count < 100)
      {
         transform.DOScale(_animationSettings.DefaultSize * 2f, 1f).SetEase(Ease.InElastic);
      }
      else if (ConnectedTo.Count < 1000)
      {
         transform.DOScale(_animationSettings.DefaultSize * 3f, 1f).SetEase(Ease.InElastic);
      }
   }
   
   private void UpdateLines()
   {
      // Does nothing when lines are switched off; otherwise writes this entity's position into its
      // own endpoint of each shared line and redraws it.
      if (!_entityManagerSettings.UseLines) return;
      foreach (var connection in ConnectedTo.Values)
      {
         connection.ConnectionLine.points3[connection.PointIndexInLine] = transform.position;
         connection.ConnectionLine.Draw();
      }
   }

   public void OnOtherEntityTalked(Entity entity, string word)
   {
      // Ignores its own talk and any word heard while a check is already running.
      if (entity == this || _isTalking) return;
      _isTalking = true;
      CheckForConnection(entity, word);
   }

   private void CheckForConnection(Entity entity, string word)
   {
      // Tries nouns in order and connects on the first that reaches the floor, passing that noun
      // and the heard word; later nouns are never tried.
      SynSet leastCommonSynSet = null;
      foreach (var vocab in Vocabulary)
      {
         var similarity = _wordNetBehaviour.Similarity(word, vocab, POS.Noun, out leastCommonSynSet);
         // The negated comparison also skips a NaN similarity.
         if (!(similarity >= _designSettings.LikeabilityFloor)) continue;

         _entityManager.Connect(this, entity, similarity, leastCommonSynSet, vocab, word);
         _isTalking = false;
         break;
      }
      _isTalking = false;
   }
   
   /// <summary>
   /// Counterpart of UpdateText(int): hides the label and sets sorting order without needing a
   /// tribe.
   /// </summary>
   public void HideText(int orderInLayer)
   {
      Text.enabled = false;
      _spriteRenderer.sortingOrder = orderInLayer;
   }
}
