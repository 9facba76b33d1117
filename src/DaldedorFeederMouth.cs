using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Sits on a creature's mouth collider, tracks the berries it still wants, shows them in a thought
/// bubble and reports each eaten berry and being full to the feed controller.
/// </summary>
public class DaldedorFeederMouth : MonoBehaviour {

    public string pokeName;
    public int currentBerryCount;    //track berries it ate

    // berry info
    public List<BerryType.BerryTypes> neededBerry = new List<BerryType.BerryTypes>();
    /// <summary>
    /// Kept index-aligned with neededBerry: the sprite at index i shows the berry at index i, so
    /// both lists must always be removed from at the same index.
    /// </summary>
    public List<tk2dSprite> berrySprites = new List<tk2dSprite>();

    public FeedGameController feedController;
    public GameObject bubbleTemplate;
    public GameObject heartTemplate;
    private GameObject bubble;    //bubble gameObject
    private GameObject heart;    //heart gameobject

    public bool isBerryInMouth;    // berry is currently in the mouth
    public bool isCorrectBerry;    //berry eaten is in the needed list
    private int posIndex;
    public DaldedorRig daldedorRig;
    private bool isProcessing;     //is in the middle of berry animation
    private bool isFull;           //full and is done feeding

    private Vector3[] bubbleSlotPos2 = new Vector3[2] {                 //positions for berries on the bubble depending on how many berries the daldedor want
        new Vector3(-57,-10, -1),new Vector3(75,-10,-1)
    };
    private Vector3[] bubbleSlotPos3 = new Vector3[3] {                 //positions for berries on the bubble depending on how many berries the daldedor want
        new Vector3(-58,43, -1),new Vector3(74,43,-1),new Vector3(19,-43,-1)
    };
    private Vector3[] bubblePositions = new Vector3[3] {                //positions for the bubble depending on which mouths
        new Vector3(200,410, 0),new Vector3(40,410,0),new Vector3(-190,410,0)
    };

    //==========================================================================

    void OnTriggerEnter2D( Collider2D col ) {
        //no need for collision when full
        if( isFull ) return;

        Berry berry = col.GetComponent<Berry>();
        // Only a berry still being dragged arms the mouth, so a berry merely resting on the
        // collider is never eaten.
        if( berry != null && berry.grabbed ) isBerryInMouth = true;
    }

    void OnTriggerStay2D( Collider2D col ) {
        if( !isBerryInMouth || isFull ) return;

        //prevent multiple eat animations to be playing
        if( isProcessing ) return;

        Berry berry = col.GetComponent<Berry>();
        // The berry is eaten only once the player lets go of it over the mouth; isInMouth stops
        // the same berry from starting a second eat.
        if( berry != null && !berry.grabbed && !berry.isInMouth ) {
            bool isCorrectBerry = false;

            //check if its a needed berry
            for( int i=0; i < neededBerry.Count; i++ ) {
                // Duplicates in neededBerry still match here; only the first matching entry is
                // removed after eating.
                if( neededBerry[i] == berry.berryType ) isCorrectBerry = true;
            }
            if( isCorrectBerry ) {

                berry.isInMouth = true;
                isProcessing = true;
                StartCoroutine( ProcessBerryEating( berry ) );

                // Random.Range with int bounds excludes the upper bound, so this picks crunch
                // sound 1, 2 or 3.
                int randomCrunchSnd = Random.Range( 1, 4 );
                BraviRix.instance.PlaySound( "feed_crunch_" + randomCrunchSnd, BraviRixSFX.Game_Feeding );
            }
            else {
                // Disarms the mouth so a wrong berry left on the collider does not trigger disgust
                // again every frame.
                isBerryInMouth = false;

                daldedorRig.FeedingDisgust();

                BraviRix.instance.PlaySound( "feed_wrong", BraviRixSFX.Game_Feeding );

                feedController.WrongBerryEaten();
            }

        }
    }

    // Use this for initialization
    void Start() {
        daldedorRig = transform.GetComponentInParent<DaldedorRig>();
    }

    //check after the berry eating animation is complete,
    //so that the last berry matches with the sprite
    /// <summary>
    /// Animates the eating interaction including removal of berry sprites from the bubble thought.
    /// </summary>
    /// <param name="berry"></param>
    /// <returns></returns>
    private IEnumerator ProcessBerryEating( Berry berry ) {
        //eating animation; scale down and move around beak area
        berry.transform.DOMove( transform.position, 0.2f ).SetEase( Ease.InOutQuad );
        // The berry is shrunk to zero rather than destroyed here.
        berry.transform.DOScale( Vector3.zero, 0.3f ).SetEase( Ease.InOutQuad );

        daldedorRig.FeedingChewing();
        
        //hide the thought bubble when eating the first berry; need to wait
        if( neededBerry.Count >= 2 )
            yield return StartCoroutine( ThoughtBubbleVisible( false ) );

        //removes the berry from character's list
        int berryIndex = neededBerry.IndexOf( berry.berryType );

        //remove the berry sprite from the corresponding character's list & remove its sprite obj
        neededBerry.RemoveAt( berryIndex );

        // The hover coroutines run on the sprite itself and are stopped before it is destroyed.
        berrySprites[berryIndex].GetComponent<ObjectHover>().StopAllCoroutines();
        Destroy( berrySprites[berryIndex].gameObject );        //remove the berry sprite from the daldedor
        berrySprites.RemoveAt( berryIndex );
        // Waits one frame so the destroyed sprite is gone before the remaining ones are laid out
        // again.
        yield return null;
        UpdateBerryPositions();

        isBerryInMouth = false;

        //daldedor is done eating
        if( neededBerry.Count <= 0 ) {
            // The heart appears where the bubble was, so the position is read before the bubble is
            // destroyed.
            Vector3 pos = bubble.transform.position;
            bubble.GetComponent<FateAnimator>().Play( "bubble_exit" );
            yield return bubble.GetComponent<FateAnimator>().WaitForFateAnimationComplete();
            Destroy( this.bubble );       //destroy the thought bubble object
            CreateHeart( pos );
        }

        // Must run after the lists are updated, because BerryEaten marks the creature full when
        // neededBerry is empty.
        currentBerryCount++;
        BerryEaten();
        
        if(feedController.GetDaldedorFeedCount() < 3)
            DaldedorSounds.PlayRandomPositiveVO();
        
        // Lets the chewing animation finish before the celebration starts.
        yield return daldedorRig.animator.WaitForFateAnimationComplete();
        daldedorRig.FeedingCelebration();

        //still has remaining berries so bring back the thought bubble
        if( neededBerry.Count > 0 ) {
            // With two or more berries wanted the bubble was hidden before the removal, so it has
            // to come back here; with one it stayed shown.
            yield return StartCoroutine( ThoughtBubbleVisible( true ) );

            UpdateBerryScale();
        }
        // Cleared last, so no other berry can be eaten until the bubble has returned.
        isProcessing = false;
    }

    /// <summary>
    /// animate berries showing or hiding OUTSIDE of bubble frame animations
    /// </summary>
    /// <param name="isEnabled"></param>
    /// <returns></returns>
    private IEnumerator ThoughtBubbleVisible( bool isEnabled ) {
        // Entering shows the berries after the bubble finishes its animation; exiting hides them
        // before, so they never float outside the frame.
        if( isEnabled ) {
            bubble.GetComponent<FateAnimator>().Play( "bubble_enter" );
            yield return bubble.GetComponent<FateAnimator>().WaitForFateAnimationComplete();
            for( int i=0; i < berrySprites.Count; i++ ) {
                berrySprites[i].gameObject.SetActive( isEnabled );
            }
        }
        else {
            for( int i=0; i < berrySprites.Count; i++ ) {
                berrySprites[i].gameObject.SetActive( isEnabled );
            }
            bubble.GetComponent<FateAnimator>().Play( "bubble_exit" );
            yield return bubble.GetComponent<FateAnimator>().WaitForFateAnimationComplete();
        }
    }

    /// <summary>
    /// create the thought bubble above the daldedor
    /// </summary>
    public void CreateBubble( int index ) {
        // posIndex picks the bubble offset and whether it is flipped, and must be 0 to 2.
        this.posIndex = index;
        this.bubble = Instantiate( this.bubbleTemplate );

        //this rig uses bounds for positioning
        FateAnimator animator = this.GetComponentInParent<FateAnimator>();
        Bounds bounds = animator.GetCurrentBounds();

        // Height of the rig's bounds plus 175 above its bottom edge, capped at 500. For example, a
        // size of 300, center 100 and extent 150 gives 300 + 100 - 150 + 175 = 425.
        float bubbleY = bounds.size.y + bounds.center.y - bounds.extents.y + 175;
        if( bubbleY > 500 ) {
            bubbleY = 500;
        }

        this.bubble.transform.localPosition =
            new Vector3( transform.root.position.x + bubblePositions[posIndex].x, bubbleY, 92 );

        bubble.transform.SetParent( this.transform );

        //flip the bubble if setting on the left
        if( posIndex == 2 ) {
            // The left-hand bubble is mirrored, so its berries are moved behind the frame in
            // UpdateBerryPositions to stay visible.
            bubble.transform.localRotation = Quaternion.Euler( 0, 180, 0 );
        }

        StartCoroutine( PlayBubbleEnterAnimation() );
    }

    private IEnumerator PlayBubbleEnterAnimation() {
        FateAnimator bubbleAnimator = bubble.GetComponent<FateAnimator>();
        
        bubbleAnimator.Play( "bubble_enter" );
        yield return bubbleAnimator.WaitForFateAnimationComplete();
        BraviRix.instance.PlaySound( "thought_bubble", BraviRixSFX.Game_Feeding );
        // The loop type is set before playing the loop animation.
        bubbleAnimator.currentLoopType = FateLoopType.Loop;
        bubbleAnimator.Play( "bubble_loop", FateLoopType.Loop );
        // Berries are placed only after the bubble enter animation, so they appear inside the
        // finished frame.
        UpdateBerryPositions();
        UpdateBerryScale();
    }

    private void CreateHeart( Vector3 pos ) {
        this.heart = Instantiate( this.heartTemplate );
        this.heart.transform.position = pos;
        this.heart.GetComponent<CelebrationHeart>().UpdateDefaultPos( pos );
        // Set before Show so the heart removes itself after its animation.
        this.heart.GetComponent<CelebrationHeart>().isDestroyed = true;
        this.heart.GetComponent<CelebrationHeart>().Show( true, true );
     }

    /// <summary>
    /// update the position of the berry sprite inside the thought bubble
    /// </summary>
    public void UpdateBerryPositions() {

        float zPos = -1;        //front of bubble by default
        float xOffset = 0;

        if( posIndex == 2 ) {
            // The flipped bubble is rotated 180 degrees around Y, which reverses local z, so +1
            // still puts berries in front.
            zPos = 1;                //behind the bubble frame for flipping
            xOffset = 0;
        }

        // Only one, two or three wanted berries have a layout; any other count leaves the sprites
        // where they are.
        if( neededBerry.Count == 1 ) {
            //set the parent to the frame with right order
            berrySprites[0].transform.SetParent( this.bubble.transform );

            Vector3 targetPos = new Vector3( 10 + xOffset, -25, zPos );
            berrySprites[0].transform.localPosition = targetPos;

            AddObjectHover( 0, targetPos );
        }

        if( neededBerry.Count == 2 ) {
            for( int i=0; i < berrySprites.Count; i++ ) {
                berrySprites[i].transform.SetParent( this.bubble.transform );
                Vector3 targetPos = new Vector3( bubbleSlotPos2[i].x + xOffset,
                     bubbleSlotPos2[i].y, zPos );
                berrySprites[i].transform.localPosition = targetPos;
                AddObjectHover( i, targetPos );
            }
        }

        if( neededBerry.Count == 3 ) {
            for( int i=0; i < berrySprites.Count; i++ ) {
                berrySprites[i].transform.SetParent( this.bubble.transform );
                Vector3 targetPos = new Vector3( bubbleSlotPos3[i].x + xOffset,
                    bubbleSlotPos3[i].y, zPos );
                berrySprites[i].transform.localPosition = targetPos;
                AddObjectHover( i, targetPos );
            }
        }
    }

    /// <summary>
    /// resize the scale of berry sprite to fit inside the thought bubble
    /// </summary>
    public void UpdateBerryScale() {

        if( neededBerry.Count == 1 ) {
            Vector3 targetSize = new Vector3( 0.55f, 0.55f, 1 ) *
                FindSizeRatio( berrySprites[0].GetBounds().size.y );
            // Fewer berries are drawn larger: 0.55 for one, 0.4 for two, 0.3 for three, each
            // multiplied by the height ratio.
            berrySprites[0].transform.DOScale( targetSize, 1 ).SetEase( Ease.OutBack, 2 );
        }

        if( neededBerry.Count == 2 ) {
            for( int i=0; i < berrySprites.Count; i++ ) {
                Vector3 targetSize = new Vector3( 0.4f, 0.4f, 1 ) *
                    FindSizeRatio( berrySprites[i].GetBounds().size.y ); ;
                berrySprites[i].transform.DOScale( targetSize, 1 ).SetEase( Ease.OutBack, 1.7f );
            }
        }

        if( neededBerry.Count == 3 ) {
            for( int i=0; i < berrySprites.Count; i++ ) {
                Vector3 targetSize = new Vector3( 0.3f, 0.3f, 1 ) *
                    FindSizeRatio( berrySprites[i].GetBounds().size.y ); ;
                berrySprites[i].transform.DOScale( targetSize, 1 ).SetEase( Ease.OutBack, 1.4f );
            }
        }
    }

    private void AddObjectHover(int index, Vector3 pos) {
        if(berrySprites[index] != null) {
            if( berrySprites[index].gameObject.GetComponent<ObjectHover>() ) {
                berrySprites[index].gameObject.GetComponent<ObjectHover>().startingPos = pos;
                berrySprites[index].gameObject.GetComponent<ObjectHover>().Reset();
                StartCoroutine( berrySprites[index].gameObject.GetComponent<ObjectHover>().AnimateObject());
            }
            else { 
                // A newly added hover gets only its ranges here, with no starting position or
                // AnimateObject call.
                berrySprites[index].gameObject.AddComponent<ObjectHover>();
                berrySprites[index].gameObject.GetComponent<ObjectHover>().xRange = new Vector2(-15f, 15f);
                berrySprites[index].gameObject.GetComponent<ObjectHover>().yRange = new Vector2(-8f, 8f);
            }
        }
        else {
            Debug.LogError("berry index null: " + index);
        }
    }

    /// <summary>
    /// calculate a ratio of sizes based on height of sprite
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    private float FindSizeRatio( float size ) {
        // Scales a sprite toward a height of 275. For example, a height of 200 gives 1.375, and a
        // height of 100 gives 2.75, limited to 1.4.
        float ratio = 275 / size;

        //limit zoom in and out
        if( ratio > 1.4f ) {
            ratio = 1.4f;
        }
        if( ratio < 0.95f ) {
            // Any ratio below 0.95 becomes 0.93, so ratios between 0.93 and 0.95 never occur.
            ratio = 0.93f;
        }
        return ratio;
    }

    #region GameController Communication

    private void BerryEaten() {
        feedController.BerryEaten( transform.position );
        if( neededBerry.Count <= 0 ) {
            isFull = true;
            //check if game is won when all daldedorss are fed
            feedController.DaldedorFull( pokeName );
        }
    }
    #endregion

}
