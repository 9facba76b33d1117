/*
 * Makes an object with a child named Glow into a pressable button. A press fades the glow sprite
 * in, then pulses it without end and plays particles emitted from the glow's mesh; HideGlow fades
 * it back out and stops the particles. Setup builds these pieces once and can run before Awake.
 * Each fade kills the previous tween first, so only one tween drives the glow at a time.
 */
using UnityEngine;
using DG.Tweening;

public class RoomButton : MonoBehaviour
{
    #region Public Properties

    [HideInInspector]
    public tk2dUIItem button;

    #endregion

    #region Private Properties

    private tk2dSprite glow;
    private GameObject particlesHolder;
    private ParticleSystem[] particleSystems;
    private bool isSetup;
    private Tweener glowTweener;
    private float hiddenGlowAlpha;

    #endregion

    #region Monobehaviour

    private void Awake()
    {
        Setup();
    }

    #endregion

    #region Methods

    public void Setup()
    {
        if (isSetup) { return; }

        button = gameObject.AddComponent<tk2dUIItem>();
        glow = transform.Find("Glow").GetComponent<tk2dSprite>();

        particlesHolder = Instantiate(Resources.Load("Shared/Prefabs/RoomButtonParticles")) as GameObject;
        particlesHolder.name = "Particles";
        particlesHolder.transform.parent = glow.transform;
        particlesHolder.transform.localScale = Vector3.one;
        particlesHolder.transform.localPosition = Vector3.zero;
        particlesHolder.transform.localRotation = Quaternion.identity;

        // Each particle system's shape uses the glow's MeshRenderer, so particles spawn over the
        // glow sprite.
        particleSystems = particlesHolder.GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in particleSystems)
        {
            var shape = ps.shape;
            shape.meshRenderer = glow.GetComponent<MeshRenderer>();
        }

        // The glow is set to the hidden alpha at once, so the HideGlow that follows only stops
        // particles and tweens to that same value.
        glow.color = glow.color.WithAlpha(hiddenGlowAlpha);
        HideGlow();

        isSetup = true;
    }

    /// <summary>
    /// Unity runs Awake before OnEnable, so the button exists here; unsubscribing in OnDisable
    /// keeps repeated enables from adding duplicate handlers.
    /// </summary>
    private void OnEnable()
    {
        button.OnDown += ShowGlow;
    }

    private void OnDisable()
    {
        button.OnDown -= ShowGlow;
    }

    public void ShowGlow()
    {
        glowTweener.Kill();
        glowTweener = DOTween.ToAlpha(() => glow.color, x => glow.color = x, 1, .4f).SetEase(Ease.InOutQuad).OnComplete(()=>PulseGlow());

        foreach (var ps in particleSystems)
        {
            ps.Play();
        }
    }

    /// <summary>
    /// Snaps to opaque white, then swings the alpha between 1 and 0.75 every 0.4 seconds until
    /// another fade kills the tween.
    /// </summary>
    private void PulseGlow()
    {
        glow.color = Color.white;
        glowTweener.Kill();
        glowTweener = DOTween.ToAlpha(() => glow.color, x => glow.color = x, .75f, .4f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
    }

    public void HideGlow()
    {
        glowTweener.Kill();
        glowTweener = DOTween.ToAlpha(() => glow.color, x => glow.color = x, hiddenGlowAlpha, .4f).SetEase(Ease.InOutQuad).OnComplete(() => HideGlowComplete());

        foreach (var ps in particleSystems)
        {
            ps.Stop();
        }
    }

    private void HideGlowComplete()
    {

    }

    #endregion
}
