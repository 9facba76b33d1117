/*
 * Animates a heart that drifts upward every frame. When shown, it rises from 100 units below its
 * default spot and pulses between full and 0.75 scale three times, with child particles emitting.
 * Hiding shrinks it to zero with a back ease and detaches the particles. It then deactivates the
 * object, turns off and reattaches the particles, and destroys the object if isDestroyed is set.
 * Every Show call first kills the running sequence and transform tweens.
 */
using UnityEngine;
using DG.Tweening;

public class CelebrationHeart : MonoBehaviour {
	private Vector3 scale;
	private Vector3 defaultScale;
	private Vector3 defaultPosition;
	private ParticleSystem particles;
	
	private Sequence sequence;

	public bool isDestroyed;

	private void Awake() {
		defaultPosition = transform.localPosition;
		defaultScale = transform.localScale;
		particles = gameObject.FindInChildren("HeartParticles").GetComponent<ParticleSystem>();
	}

	private void Update() {
		transform.position += new Vector3(0f, 10 * Time.deltaTime, 0f);
	}

	public void Show(bool show=true, bool hideOnComplete=false) {
		float duration = 0.25f;
		scale = defaultScale;
		
		if (sequence != null) {
			sequence.Kill();
		}
		
		sequence = DOTween.Sequence();
		transform.DOKill();

		if (show) {
			particles.transform.SetParent(transform);
			
			ParticleSystem.EmissionModule em = particles.emission;
			em.enabled = true;
			
			gameObject.SetActive(true);
			transform.localPosition = defaultPosition;	
			transform.localScale = Vector3.zero;
			
			transform.DOLocalMoveY(defaultPosition.y-100f, 1f).From();
			
			// Three pulses of 0.25s up and 0.25s down make a 1.5s sequence before any
			// hideOnComplete fires.
			for (int i = 0; i < 3; i++) {
				sequence.Append(transform.DOScale(scale, duration));					
				sequence.Append(transform.DOScale(scale * 0.75f, duration));					
			}
			
			if (hideOnComplete) {
				sequence.Play().OnComplete(Hide);	
			}
			else {
				sequence.Play();	
			}
		}
		else {		
			transform.DOScale(Vector3.zero, 0.5f)
				.SetEase(Ease.InBack)
				.OnComplete(Hide_Complete);
			particles.transform.SetParent(null);
		}
	}
	
	private void Hide() {
		Show(false);
	}
	
	public void Hide_Complete() {
		gameObject.SetActive(false);
		ParticleSystem.EmissionModule em = particles.emission;
		em.enabled = false;
		particles.transform.SetParent(transform);
		
		if (isDestroyed) {
			Destroy(gameObject);
		}
	}
	
	public void UpdateDefaultPos(Vector3 pos) {
		defaultPosition = pos;
	}
}
