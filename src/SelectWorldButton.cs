/*
 * Toggles the world-select screen between the list of worlds and one chosen world. A click builds
 * a single HOTween Sequence whose tweens move, scale and fade every SelectWorldButton in the
 * scene, along with the Notes and Background anchors. Selecting pushes anchor statuses and
 * unselecting pops them, so the two branches must stay paired. The component is disabled while the
 * sequence runs, and OnAnimationComplete turns it back on.
 */
using System;
using MiteRa.CommonTools;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Tracking;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class SelectWorldButton : AbstractButton 
{
    public int worldId;
    public AudioSource inAudioSource;
    public AudioSource outAudioSource;

    [NonSerialized]
    public bool isLocked = false;
    [NonSerialized] 
    public bool canBeClicked = true;

    private bool selected = false;

    private GameObject optionsButton;

    /// <summary>
    /// Shared by every instance and looked up on first click; Unity's overloaded null check also
    /// catches a destroyed manager, which triggers a new lookup.
    /// </summary>
    private static GameManager gameManager = null;

    protected override void Awake()
    {
        base.Awake();
        Clicked += OnButtonClicked;

        optionsButton = GameObject.Find("btn_options");

        // Puts the lock message child on this button's sorting layer so it is drawn together with
        // the button.
        transform.Find("WorldLockMessage").renderer.sortingLayerName = renderer.sortingLayerName;

        SoundManager.AddFxSource(inAudioSource);
        SoundManager.AddFxSource(outAudioSource);
    }

    void OnAnimationComplete(TweenEvent data)
    {
        // The callback can fire after this component was destroyed, and Unity's equality treats it
        // as null then.
        if (this == null) return;
        // The parameter is !selected taken at click time, so it is true when the click opened a
        // world.
        var open = (bool)(((object[])data.parms)[0]);
        if(open)
        {
            // Opening flips selected here, at the end; closing already flipped it in
            // OnButtonClicked, so that branch only brings back the options button.
            selected = !selected;
        }
        else if(!selected && optionsButton != false)
        {
            optionsButton.SetActive(true);
        }
        enabled = true;
    }

    void OnButtonClicked(AbstractButton button, Vector2 position)
    {
        // Sent on every click, before the canBeClicked check, so ignored clicks are counted too.
        GoogleAnalytics.SendEventWithBooleanValue("ui_action", "select_unavailable_world", "locked_world", isLocked);

        if (!canBeClicked) return;

        if(gameManager == null) gameManager = FindObjectOfType<GameManager>();

        SequenceParms seqParms = new SequenceParms()
            .OnComplete(OnAnimationComplete, !selected);

        Sequence seq = new Sequence(seqParms);
        
        enabled = false;

        UnityEngine.Object[] worldsObj = FindObjectsOfType<SelectWorldButton>();

        // The unselect branch calls PopStatusWithAnimation on each world, Notes and Background
        // anchor that the select branch pushed, adding every animation to one sequence.
        if (selected)
        {
            GoogleAnalytics.SendEventWithNumericValue("ui_action", "unselect_world", "worldId", worldId);

            inAudioSource.Stop();
            outAudioSource.time = 0;
            outAudioSource.Play();

            foreach (SelectWorldButton worldObj in worldsObj)
            {
                AutoAnchor worldAnchor = worldObj.GetComponent<AutoAnchor>();
                if (worldObj == this)
                {
                    // PopStatusWithAnimation takes and returns the sequence, so seq must be
                    // reassigned for later calls to chain onto it.
                    seq = worldAnchor.PopStatusWithAnimation(1, EaseType.EaseInOutCubic, null, 0, seq, false);
                    /* Change du fond */
                    var worldPicAnim = worldObj.GetComponentInChildren<QuadTextureAnimator>();
                    TweenParms tweenParms = new TweenParms()
                    .Prop("Phase", 0)
                    .Ease(EaseType.EaseInOutCubic);
                    seq.Insert(0, HOTween.To(worldPicAnim, 1f, tweenParms));
                    /* Change de la couleur du texte*/
                    var worldName = worldObj.transform.Find("WorldName").GetComponent<TextMesh>();
                    tweenParms = new TweenParms()
                    .Prop("color", Color.white)
                    .Ease(EaseType.EaseInOutCubic);
                    // The text colour tween starts at 0.25 s and lasts 0.75 s, so it ends with the
                    // 1 s tweens; the stars text reuses the same params.
                    seq.Insert(0.25f, HOTween.To(worldName, 0.75f, tweenParms));
                    var worldScore = worldObj.transform.Find("WorldStars").GetComponent<TextMesh>();
                    seq.Insert(0.25f, HOTween.To(worldScore, 0.75f, tweenParms));
                }
                else
                {
                    seq = worldAnchor.PopStatusWithAnimation(0.5f, EaseType.EaseInOutCubic, null, 0.5f, seq, false);
                }
            }

            AutoAnchor anchor = GameObject.Find("Notes").GetComponent<AutoAnchor>();
            seq = anchor.PopStatusWithAnimation(1, EaseType.EaseInOutCubic, null, 0, seq, false);

            anchor = GameObject.Find("Background").GetComponent<AutoAnchor>();
            seq = anchor.PopStatusWithAnimation(1, EaseType.EaseInOutCubic, null, 0, seq, false);

            seq.Play();

            // Cleared right away rather than in OnAnimationComplete, so isSelected turns false as
            // soon as closing starts.
            selected = !selected;
                
        }
        else
        {
            GoogleAnalytics.SendEventWithNumericValue("ui_action", "select_world", "worldId", worldId);

            outAudioSource.Stop();
            inAudioSource.time = 0;
            inAudioSource.Play();

            // Unity's implicit bool conversion makes this false when btn_options was not found or
            // has been destroyed.
            if(optionsButton != false)
            {
                optionsButton.SetActive(false);
            }
            
            TweenParms outTweenParms = new TweenParms()
                .Prop("localScale", Vector3.zero)
                .Ease(EaseType.EaseInOutCubic);
            
            foreach (SelectWorldButton worldObj in worldsObj)
            {
                AutoAnchor worldAnchor = worldObj.GetComponent<AutoAnchor>();
                if (worldObj == this)
                {
                    // The chosen world anchors to the upper left and all others to the lower right
                    // before each status is pushed; the unselect branch pops these same anchors.
                    worldAnchor.SetAnchor(TextAnchor.UpperLeft, true);
                }
                else
                {
                    worldAnchor.SetAnchor(TextAnchor.LowerRight, true);
                }
                worldAnchor.PushStatus(true);
                if (worldObj == this)
                {
                    gameManager.SetupLevelSelectors(worldObj.worldId);
                    //On rend visible les niveaux du monde selectionné
                    TweenParms inTweenParms = new TweenParms()
                        .Prop("localScale", new Vector3(5f, 5f, 1f))
                        .Ease(EaseType.EaseInOutCubic);
                    // All select tweens are inserted at time 0, so they run in parallel: the
                    // chosen world grows to scale (5, 5, 1) and slides to offset (-220, 200) over
                    // 1 s.
                    seq.Insert(0, HOTween.To(worldObj.transform, 1.0f, inTweenParms));

                    inTweenParms = new TweenParms()
                        .Prop("offsetFromAnchor", new Vector2(-220, 200f))
                        .Ease(EaseType.EaseInOutCubic);
                    seq.Insert(0, HOTween.To(worldAnchor, 1f, inTweenParms));

                    /* Change du fond */
                    var worldPicAnim = worldObj.GetComponentInChildren<QuadTextureAnimator>();

                    inTweenParms = new TweenParms()
                        .Prop("Phase", 1)
                        .Ease(EaseType.EaseInOutCubic);
                    seq.Insert(0, HOTween.To(worldPicAnim, 1, inTweenParms));

                    /* Change de la couleur du texte*/
                    var worldName = worldObj.transform.Find("WorldName").GetComponent<TextMesh>();

                    // Fades the name and stars to transparent white over 0.75 s while the
                    // picture's Phase moves to 1; the other worlds shrink to zero in 0.5 s.
                    inTweenParms = new TweenParms()
                        .Prop("color", new Color(1f, 1f, 1f, 0f))
                        .Ease(EaseType.EaseInOutCubic);
                    seq.Insert(0, HOTween.To(worldName, 0.75f, inTweenParms));
                    
                    var worldScore = worldObj.transform.Find("WorldStars").GetComponent<TextMesh>();
                    seq.Insert(0, HOTween.To(worldScore, 0.75f, inTweenParms));
                }
                else
                {
                    seq.Insert(0, HOTween.To(worldObj.transform, 0.5f, outTweenParms));
                }
            }

            AutoAnchor anchor = GameObject.Find("Notes").GetComponent<AutoAnchor>();
            // Pushed before its offset slides to (-350, 0), so the unselect branch has a matching
            // status to pop.
            anchor.PushStatus(false);
            outTweenParms = new TweenParms()
                .Prop("offsetFromAnchor", new Vector2(-350, 0))
                .Ease(EaseType.EaseInOutCubic);
            seq.Insert(0, HOTween.To(anchor, 1, outTweenParms));

            /*Decale le fond du decor*/
            var background = GameObject.Find("Background");
            var backgroundSprite = background.GetComponent<SpriteRenderer>();
            // Screen position of the point half a sprite width left of the world origin; its x,
            // passed through ScreenTools.ScreenToPixelsRatio, is added to the current offset
            // below.
            Vector3 ecart = Camera.main.WorldToScreenPoint(new Vector3(-backgroundSprite.sprite.bounds.extents.x, 0f, 0f));

            anchor = background.GetComponent<AutoAnchor>();

            // Here the status is pushed before SetAnchor changes the anchor to MiddleLeft, whereas
            // world anchors are changed first and pushed afterwards.
            anchor.PushStatus(false);
            anchor.SetAnchor(TextAnchor.MiddleLeft, true);
            outTweenParms = new TweenParms()
                .Prop("offsetFromAnchor", new Vector2(anchor.offsetFromAnchor.x+ScreenTools.ScreenToPixelsRatio(ecart.x, 0), 0f))
                .Ease(EaseType.EaseInOutCubic);
            seq.Insert(0, HOTween.To(anchor, 1.0f, outTweenParms));

            seq.Play();
        }
    }

    /// <summary>
    /// True only after an opening animation has finished, and false from the moment a closing click
    /// is handled.
    /// </summary>
    public bool isSelected {
        get {
            return selected;
        }
    }
  
}
