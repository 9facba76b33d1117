/*
 * Runs a light the player drags over a darkness overlay to find hidden daldedors. A press on the
 * overlay turns the light on. Update then moves it toward the pointer, scrolls the scene near the
 * screen edges, and times how long it rests near an unfound daldedor before marking it found. A
 * find locks the light in place, shows a ray burst, plays a voice line and adds progress. A
 * release is held back until the light is unlocked. The round state (found count, locked, guided)
 * is static and shared through the single instance, and Reset clears it.
 */
using DG.Tweening;
using UnityEngine;

public class Flashlight : MonoBehaviour {

    public GameObject rayBurst;
    private ParticleSystem stars;
    private GameObject rays;

    /// <summary>
    /// Distance the light sits above the pointer. Update, SetPosition and TurnOn all use it.
    /// </summary>
    private float offset = 300f;
    private Daldedor_Flashlight currDaldedor;
    private tk2dUIItem uiItem;
    private float lerpSpeed = 10f;
    private Vector3 defaultSize;
    private Tweener tween;
    private bool lightOn;
    /// <summary>
    /// Seconds the light has stayed in range of an unfound daldedor. It is shared by all daldedors,
    /// not kept per target, and it goes back to 0 on a frame with none in range, on each find and
    /// on TurnOn.
    /// </summary>
    private float foundDelay = 0f;
    /// <summary>
    /// Number of finds this round. Six marks the round complete and makes HandleOnDown ignore
    /// presses.
    /// </summary>
    private static int foundCount = 0;
    /// <summary>
    /// While true, the light stops following the pointer and a release is put off. Within this
    /// class only Reset clears it.
    /// </summary>
    public static bool locked;
    /// <summary>
    /// When true, Update returns at once, so the light moves only through SetPosition. A press
    /// clears it.
    /// </summary>
    public static bool guided;
    /// <summary>
    /// Records a release, or full progress, so TurnOff can run once the light is unlocked.
    /// </summary>
    private bool buttonUp;

    private Material darknessMaterial;
    private Color darknessColor;
    private Vector2 darknessScale;

    public static Flashlight instance { get; private set; }

    void Awake() {
        instance = this;
        darknessMaterial = transform.parent.GetComponent<Renderer>().material;
        darknessColor = darknessMaterial.color;

        // The darkness quad is stretched to this fixed scale. defaultSize divides that scale back
        // out, so a child local scale of 1 on x becomes 1 / 2.2281, about 0.449. This keeps the
        // light at its authored size.
        darknessScale = new Vector2( 2.2281f, 1.2f );
        GameObject darkness = transform.parent.gameObject;
        darkness.transform.localScale = darknessScale;

        uiItem = transform.parent.GetComponent<tk2dUIItem>();
        rays = rayBurst.FindInChildren( "Rays" );
        stars = rayBurst.FindInChildren( "Stars" ).GetComponent<ParticleSystem>();

        rayBurst.SetActive( false );
        uiItem.OnDown += HandleOnDown;

        defaultSize = new Vector3( transform.localScale.x / darknessScale.x,
            transform.localScale.y / darknessScale.y, 0 );

        //hide at start
        transform.localScale = Vector3.zero;

        Reset();
    }

    public static void Reset() {
        foundCount = 0;
        locked = false;
        guided = false;
    }

    void Update() {
        if( guided )
            return;

        // Following and detection run only while the light is on, not locked on a find, and the
        // press is still held.
        if( lightOn && !locked && !buttonUp ) {

            Vector2 worldPos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
            transform.position = Vector3.Lerp( transform.position,
                new Vector3( worldPos.x, worldPos.y + offset, transform.position.z ),
                Time.deltaTime * lerpSpeed );

            // Past 20% of the world width from centre, the scene scrolls by twice the overshoot
            // per second. With boundsX 200 and x at -250, (200 + -250) gives -50, so scrollLoc
            // rises by 100 per second; at x 250 it falls at the same rate.
            float boundsX = ZB_Utilities.WorldSize().x * 0.2f;
            if( transform.position.x < -boundsX ) {
                FlashlightGame.scrollLoc -= ( boundsX + transform.position.x ) * Time.deltaTime * 2;
            }
            if (transform.position.x > boundsX) {
                FlashlightGame.scrollLoc += ( boundsX - transform.position.x ) * Time.deltaTime * 2;
            }
            FlashlightGame.Scroll();

            bool showingLight = false;

            //check proximity
            foreach( Daldedor_Flashlight daldedor in FlashlightGame.instance.daldedorArray ) {
                // Only the first unfound daldedor with a rig within 300 units of its GetCenter
                // counts. The break ends the scan, so one target builds the delay per frame.
                if( !daldedor.found && daldedor.rig != null) {
                    Vector3 center = daldedor.GetCenter();
                    if( Vector2.Distance( center, transform.position ) 
                        < 300f ) {
                        showingLight = true;
                        foundDelay += Time.deltaTime;
                        // After more than one second in range, the daldedor is found. The light
                        // glides to its centre in 0.25 s and locks there, and the find order is
                        // stored in foundIndex.
                        if( foundDelay > 1 ) {
                            daldedor.Found();

                            ShowRayBurst( daldedor );
                            transform.DOMove( new Vector3( center.x, 
                                center.y, transform.position.z ), 0.25f );

                            locked = true;
                            currDaldedor = daldedor;
                            foundCount++;
                            currDaldedor.foundIndex = foundCount;
                            foundDelay = 0;

                            // A sixth per find: six sum to exactly 1, as the round checks need.
                            FlashlightGame.AddProgress( 1f / 6, center );

                            // The voice index then steps from 4 to 5 to 6. From any other value,
                            // including 6, it goes to 5 for German and to 4 otherwise. The clip
                            // name is "flashlight_0" plus that index, for example "flashlight_04".
                            if( foundCount == 6 ) FlashlightGame.isRoundComplete = true;

                            //VO stuff
                            if( FlashlightGame.voIndex == 4 )
                                FlashlightGame.voIndex = 5;
                            else if( FlashlightGame.voIndex == 5 )
                                FlashlightGame.voIndex = 6;
                            else {
                                //The German VO is a level or two ahead of the English so adjusting for that version.
                                if( CuriousLocalization.GetLanguage(true) == "de" )
                                    FlashlightGame.voIndex = 5;
                                else
                                    FlashlightGame.voIndex = 4;
                            }

                            //play daldedor voice and oh!
                            BraviRix.instance.PlayVO( "flashlight_0" 
                                + FlashlightGame.voIndex, 
                                BraviRixVO.Game_Flashlight, 1f );

                            FlashlightGame.voDaldedorList.Add( daldedor.name );

                        }
                        break;
                    }
                }
            }

            // A frame with no daldedor in range starts the one-second wait over.
            if( !showingLight )
                foundDelay = 0;
        }

        // The rays turn 10 degrees per second whenever the burst is showing.
        if( rayBurst.activeSelf ) {
            rays.transform.localEulerAngles += new Vector3( 0, 0, Time.deltaTime * 10 );
        }

        // The release is only recorded here, so a locked light stays on. A later unlocked frame or
        // HideRayBurst_Complete turns it off.
        if( Input.GetMouseButtonUp( 0 ) || FlashlightGame.progress == 1 ) {
            buttonUp = true;
        }
        if( buttonUp && !locked ) {
            TurnOff();
            buttonUp = false;
        }
    }

    /// <summary>
    /// Uses the same lerp and offset as Update, for moving the light while guided. Each call covers
    /// only deltaTime × 10 of the gap, about 0.17 at 60 fps, so it must be called every frame.
    /// </summary>
    public static void SetPosition( Vector2 thePosition ) {
        instance.transform.position = Vector3.Lerp( instance.transform.position,
                new Vector3( thePosition.x, thePosition.y + instance.offset,
                instance.transform.position.z ),
                Time.deltaTime * instance.lerpSpeed );
    }

    /// <summary>
    /// Any running scale tween is killed first, so an unfinished TurnOff cannot shrink the light
    /// afterward. The light jumps to the point only when it was off, so a call while it is on just
    /// resizes it.
    /// </summary>
    public void TurnOn( Vector2 atPosition, float scale = 1, float speed = 0.2f ) {
        tween.Kill();
        tween = transform.DOScale( defaultSize * scale, speed );
        if( !lightOn ) {
            transform.position = new Vector3( atPosition.x, atPosition.y + offset,
                transform.position.z );
        }
        lightOn = true;
        foundDelay = 0;

        BraviRix.instance.PlaySound( "flashlight_on_ui", BraviRixSFX.Game_Flashlight );
    }

    /// <summary>
    /// Does nothing when the light is already off. When the shrink ends, TurnOff_Complete calls
    /// ShowRoundComplete if the round is over.
    /// </summary>
    public void TurnOff( float speed = 0.2f ) {
        if( !lightOn ) return;

        tween.Kill();
        tween = transform.DOScale( Vector3.zero, speed ).
            OnComplete( TurnOff_Complete );

        lightOn = false;
        if( FlashlightGame.isRoundComplete ) FlashlightGame.HideAllDaldedor();

        BraviRix.instance.PlaySound( "flashlight_off_ui", BraviRixSFX.Game_Flashlight );
    }

    /// <summary>
    /// Tweens the darkness to black over 0.35 s and fades the tray at the same speed. FadeIn brings
    /// back the colour cached in Awake.
    /// </summary>
    public void FadeOut() {
        float speed = 0.35f;
        DOTween.To( () => darknessMaterial.color,
            x => darknessMaterial.color = x, Color.black, speed );

        FlashlightGame.TrayFadeOut(speed);
    }

    public void FadeIn(float speed) {
        DOTween.To( () => darknessMaterial.color,
            x => darknessMaterial.color = x, darknessColor, speed ) ;
        
        FlashlightGame.TrayFadeIn(speed);
    }

    public void TurnOff_Complete() {
        if( FlashlightGame.isRoundComplete ) {
            FlashlightGame.ShowRoundComplete( true );
        }
    }

    /// <summary>
    /// Presses are ignored while locked or after all six finds. A press ends any guide, so Update
    /// follows the pointer again. It also clears buttonUp, so an earlier release does not turn the
    /// new light off.
    /// </summary>
    private void HandleOnDown() {
        if( locked || foundCount == 6 ) return;
        FlashlightGame.dragGuideDelay = -1;

        guided = false;
        GuideFinger.forFlashlight = false;
        GuideFinger.Stop();

        Vector2 worldPos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        TurnOn( worldPos );
        buttonUp = false;
    }

    /// <summary>
    /// Places the burst at the daldedor's centre, shifted by offsetX, one unit further along z than
    /// the daldedor.
    /// </summary>
    public void ShowRayBurst( Daldedor_Flashlight daldedor, float offsetX = 0 ) {
        rayBurst.transform.position = new Vector3( daldedor.GetCenter().x + offsetX,
            daldedor.GetCenter().y,
            daldedor.transform.position.z + 1 );
        rayBurst.SetActive( true );
        rays.SetActive( true );

        //stop stars from emitting after it ends
        stars.gameObject.SetActive( false );
        // The stars object is switched off before these module changes and back on after them,
        // with looping turned off.
        ParticleSystem.EmissionModule emission = stars.emission;
        emission.enabled = true;
        ParticleSystem.MainModule main = stars.main;
        main.loop = false;
        stars.gameObject.SetActive( true );

        // The rays start from zero each time, so every find replays the pop-in.
        rays.transform.localScale = Vector3.zero;
        rays.transform.DOScale( Vector3.one, 0.25f );
    }

    /// <summary>
    /// Shrinks the rays and stops star emission. HideRayBurst_Complete then hides the rays and
    /// turns the light off if the press was released or the round is over.
    /// </summary>
    public void HideRayBurst() {
        rays.transform.DOScale( Vector3.zero, 0.25f ).
            OnComplete( HideRayBurst_Complete );
        ParticleSystem.EmissionModule emission = stars.emission;
        emission.enabled = false;
    }

    void HideRayBurst_Complete() {
        rays.SetActive( false );
        if( buttonUp || FlashlightGame.isRoundComplete ) {
            TurnOff();
        }
    }

}
