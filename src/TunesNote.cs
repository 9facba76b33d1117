/*
 * Drives one note or rest on the staff: a tk2d sprite with glow, drop-shadow and soft-shadow
 * companions, plus a burst, spinning rays and particles shown when it is played. Rests are bare
 * objects with no sprite, and the fall, bounce and play animations return early for them.
 * TunesGame positions a note, PrepFallIn lifts it, FallIn drops it back, and FallOut later sends
 * it down. Bounce and PlayAnimation share one DOTween sequence, each killing the previous one
 * first. Length gives the fraction that TunesGame uses for spacing and song length.
 */
using DG.Tweening;
using UnityEngine;

public class TunesNote : MonoBehaviour 
{  
  public bool isRest { get; private set; }

  public NoteLength id;
  public DaldedorID_Tunes lineId;
  public int lineNum;

  tk2dSprite sprite;
  tk2dSprite glowSprite;
  tk2dSprite shadowSprite;
  tk2dSprite softShadowSprite;

  tk2dSprite burstSprite;
  SpinningRays rays;
  
  ParticleSystem starParticles;
  ParticleSystem speckParticles;
  ParticleSystem notePFX1;
  ParticleSystem notePFX2;
  ParticleSystem notePFX3;
  
  public Daldedor_Tunes daldedor;
  /// <summary>
  /// Stored only for rests; a note's length comes from its id.
  /// </summary>
  float length;
  static int glowColor = 0xf7f7ce;
  static float fallHeight = 1536;
  static float fallSpeed = 1;
  public float burstOpacity = 1;
  public float raysOpacity = 1;
  /// <summary>
  /// Set by TunesGame during playback so the note sings once.
  /// </summary>
  public bool didSing = false;

  /// <summary>
  /// Shared by Bounce and PlayAnimation so a new animation replaces any running one.
  /// </summary>
  Sequence sequence;

  /// <summary>
  /// Resting position on the staff, recorded by PrepFallIn and targeted by FallIn.
  /// </summary>
  Vector3 staffPosition; 
 

  void Awake()
  {
    // Instantiate runs Awake immediately, so the companion sprites exist before TunesGame.AddNote
    // calls SetSprite.
    SetupSprites();
  }

  void Start ()
  {
    // Runs later than Awake, after the note has been set up by its creator.
    SetupRays();
    Reset();
  }

  public void Reset()
  {
    didSing = false;
  }

  void Update()
  {
    // Spins the burst one degree per second.
    if (burstSprite)
      burstSprite.transform.Rotate(new Vector3(0, 0, Time.deltaTime));
  }


  public void SetRest(bool rest, NoteLength restId, int count)
  {
    isRest = rest;

    if (isRest)
    {
      // A NoteLength whose integer value is 4, repeated twice, gives 0.5.
      length = (1f / (int)restId) * count;
    }
    else
    {
      length = 0;
    }

  }

  public float Length()
  {
    if (isRest)
    {
      return length;
    }
    else
    {
      // A NoteLength whose integer value is 8 gives 0.125.
      return 1f / (int)id;
    }
  }

  void SetupSprites()
  {
    if (sprite)                           // don't repeat this process
      return;

    sprite = GetComponent<tk2dSprite>();
    // Rests have no tk2dSprite, so they get no companions.
    if (!sprite)
      return;

    GameObject go = new GameObject();
    glowSprite = go.AddComponent<tk2dSprite>();
    go.name = "Glow";
    go.transform.SetParent(transform);
    // The glow and shadow sit at larger z than the note; the shadow also drops 6 units.
    go.transform.localPosition = new Vector3(0, 0, 1);
    glowSprite.SetSprite(sprite.Collection, "Glow_" + sprite.GetCurrentSpriteDef().name);
    glowSprite.color = ZB_Colors.HexToColor(glowColor);

    go = new GameObject();
    shadowSprite = go.AddComponent<tk2dSprite>();
    go.name = "Shadow";
    go.transform.SetParent(transform);
    go.transform.localPosition = new Vector3(0, -6, 2);
    shadowSprite.SetSprite(sprite.Collection, sprite.spriteId);
    shadowSprite.color = new Color(0, 0, 0, .3f);

    go = new GameObject();
    softShadowSprite = go.AddComponent<tk2dSprite>();
    go.name = "SoftShadow";
    // The soft shadow stays hidden and unparented until PrepFallIn attaches it to the note's
    // container.
    softShadowSprite.SetSprite(sprite.Collection, "Shadow_Note");

    softShadowSprite.gameObject.SetActive(false);
  }

  void SetupRays()
  {
    if (!sprite)
      return;

    // Requires a child named "Burst" holding Particles/Stars, Particles/Specks and
    // Particles/NotePFX1 to NotePFX3.
    burstSprite = transform.Find("Burst").GetComponent<tk2dSprite>();
    burstSprite.color = SpinningRays.saturatedBlue.WithAlpha(burstOpacity);

    rays = gameObject.GetComponentInChildren<SpinningRays>();

    Color startColor = SpinningRays.saturatedBlue.WithAlpha(raysOpacity);
    Color endColor = SpinningRays.saturatedBlue.WithAlpha(0f);

    foreach (Transform mask in rays.transform)
    {
      mask.GetComponent<Renderer>().material.SetColor("_StartColor", startColor);
      mask.GetComponent<Renderer>().material.SetColor("_EndColor", endColor);
    }



    starParticles = burstSprite.transform.Find("Particles/Stars").GetComponent<ParticleSystem>();
    speckParticles = burstSprite.transform.Find("Particles/Specks").GetComponent<ParticleSystem>();

    notePFX1 = burstSprite.transform.Find("Particles/NotePFX1").GetComponent<ParticleSystem>();
    notePFX2 = burstSprite.transform.Find("Particles/NotePFX2").GetComponent<ParticleSystem>();
    notePFX3 = burstSprite.transform.Find("Particles/NotePFX3").GetComponent<ParticleSystem>();

    // Moving the particles onto the note keeps them visible when the burst is scaled away and
    // deactivated.
    starParticles.transform.SetParent(transform);
    speckParticles.transform.SetParent(transform);
    notePFX1.transform.SetParent(transform);
    notePFX2.transform.SetParent(transform);
    notePFX3.transform.SetParent(transform);

    burstSprite.gameObject.SetActive(false);
  }

  public void SetSprite(string spriteName)
  {
    // Glow and shadow are reset to match the new sprite.
    sprite.SetSprite("Note_" + spriteName);
    glowSprite.SetSprite(sprite.Collection, "Glow_" + sprite.GetCurrentSpriteDef().name);
    shadowSprite.SetSprite(sprite.Collection, sprite.spriteId);
  }

  public void ShowGlow(bool show)
  {
    glowSprite.gameObject.SetActive(show);
  }


  // "Fall" animations

  public void PrepFallIn()
  {
    float brightness = .7f;

    if (isRest)
      return;

    // Notes start dimmed to 0.7; PlayAnimation brightens them to white once played.
    sprite.color = new Color(brightness, brightness, brightness);
    ShowGlow(false);

    softShadowSprite.gameObject.SetActive(true);
    // Attached to the container so the soft shadow stays at the staff spot while the note is
    // lifted.
    softShadowSprite.transform.SetParent(transform.parent);
    softShadowSprite.gameObject.transform.localPosition = transform.localPosition + new Vector3(0, 0, 3);
    softShadowSprite.color = softShadowSprite.color.WithAlpha(0);

    staffPosition = transform.localPosition;
    // Lifts the note 1536 units so FallIn can drop it back onto the staff.
    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + fallHeight, transform.localPosition.z);
  }

  public void FallIn(float delay = 0)
  {
    if (isRest)
      return;

    softShadowSprite.DOFade(1, fallSpeed).SetDelay(delay);
    // Returns to the staff over fallSpeed seconds while the soft shadow fades in.
    transform.DOLocalMove(staffPosition, fallSpeed).SetDelay(delay);
  }

  public void FallOut(float delay = 0)
  {
    if (isRest)
      return;

    softShadowSprite.DOFade(0, fallSpeed).SetDelay(delay);
    // Drops 550 units below the current spot while the soft shadow fades out.
    transform.DOLocalMoveY(transform.localPosition.y - 550, fallSpeed).SetDelay(delay);
  }

  public void Bounce()
  {
    if (isRest)
      return;

    if (TunesGame.inputLocked)
      return;

    float duration = .5f;
    float moveAmount = 40;
    float moveMultiply = 1;
    if (sequence != null)
    {
      sequence.Kill();
    }

    sequence = DOTween.Sequence();
    for (int i=0; i<2; i++)
    {
      // Targets come from the position when the sequence is built, so every hop returns there:
      // first 40 units over 0.5 seconds each way, then 20 units over 0.25 seconds.
      sequence.Append(transform.DOMoveY(transform.position.y + (moveAmount * moveMultiply), duration * moveMultiply).SetEase(Ease.OutBounce));
      sequence.Append(transform.DOMoveY(transform.position.y, duration * moveMultiply).SetEase(Ease.OutBack));
      moveMultiply *= .5f;
    }
    
    sequence.Play();
  }

  public void PlayAnimation()
  {
    if (isRest)
      return;

    float duration = .65f;
    if (sequence != null)
    {
      sequence.Kill();
    }

    sequence = DOTween.Sequence();
    sequence.Append(transform.DOScale(Vector3.one * 1.5f, duration).SetEase(Ease.OutBack));
    sequence.Append(transform.DOScale(Vector3.one, duration).SetEase(Ease.OutBack));
    sequence.Play();

    burstSprite.gameObject.SetActive(true);
    rays.Play();
    starParticles.Play();
    speckParticles.Play();

    Invoke("StopParticles", 1f);

    glowSprite.gameObject.SetActive(true);
    // From makes the glow fade in from transparent to its current color.
    glowSprite.DOColor(glowSprite.color.WithAlpha(0), .25f).From();
    sprite.DOColor(Color.white, .25f);

    burstSprite.transform.localScale = Vector3.zero;
    burstSprite.transform.DOScale(Vector3.one, duration).SetEase(Ease.OutBack);
    // StopParticles and HideBurst both run one second later.
    Invoke("HideBurst", 1);

    // Restarts TunesGame's bounce-hint timer after a played note.
    TunesGame.helpDelay = 0;
  }

  public void HideBurst()
  {
    float duration = .65f;
    // The burst shrinks over 0.65 seconds and is deactivated when done, while the note particles
    // fire.
    burstSprite.transform.DOScale(Vector3.zero, duration).SetEase(Ease.InBack).OnComplete(HideBurst_Complete);
    notePFX1.Play();
    notePFX2.Play();
    notePFX3.Play();
  }

  public void StopParticles()
  {
    starParticles.Stop();
    speckParticles.Stop();
  }


  void HideBurst_Complete()
  {
    burstSprite.gameObject.SetActive(false);
  }
}
