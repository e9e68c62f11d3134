/*
 * Drives the runner's player character: it turns key presses into jump, slide and sword swing,
 * plays Spine animations on three tracks, and handles pickups, enemies, obstacles and ground
 * through Unity's trigger and collision callbacks. Collision results feed shared state flags
 * (isDead, isImmortal, isSliding, isInSlideLock, isOnTheGround, isJump, isDoubleJump), and the
 * input methods read them to decide what is allowed. Power-up and hit-protection timers run as
 * coroutines that drain UI bars held by MainController.i.gameWorldController. Start must run
 * before the other methods, because it fetches the components and subscribes to animation
 * completion. resetCharacter and StartMoving bracket each run, and a death ends in
 * showDialogAfterDeath.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterController : MonoBehaviour 
{

	/// <summary>
	/// Stays true until Start finishes, so OnEnable skips its reset on the first enable, when it
	/// runs before Start and the component references are not yet fetched.
	/// </summary>
	private bool firstRun = true;

	[HideInInspector]
	public Rigidbody2D rigidBody;

	[HideInInspector]
	public SkeletonAnimation skeletonAnimation;

	public SkeletonAnimation swordAnimation;
	public ParticleSystem stepParticlesLeftFoot;
	public MeshRenderer meshRenderer;

	[Space]
	[Header("State of character")]
	public bool isOnTheGround;
	public bool isJump;
	public bool isMoving;
	public bool isSliding;
	public bool isDoubleJump;
	public bool isDead;
	public bool isInSlideLock;

	/// <summary>
	/// Starts true and stays true until StartMoving clears it, so enemy and crash contacts before a
	/// run cost no life and the slide triggers are ignored. Power-up coroutines set and clear it
	/// during a run.
	/// </summary>
	public bool isImmortal = true;
	/// <summary>
	/// Makes each collected coin count as 2 instead of 1. Only the double-coin power-up coroutine
	/// sets and clears it.
	/// </summary>
	public bool isDoubleCoins;

	[Space]
	[Header("Power UPs")]
	public bool usedBonus;

	[Space]
	public BoxCollider2D[] boxColliders;

	[Space]
	[SerializeField]
	public Vector3 characterPosition;

	/// <summary>
	/// Time scale of animation track 0 saved by pauseCharacter and restored by resumeCharacter.
	/// Calling resume without a prior pause restores 0.
	/// </summary>
	public float prePauseTimeScale;
	/// <summary>
	/// Makes sure the death dialog is shown once per run. showDialogAfterDeath sets it and
	/// StartMoving clears it.
	/// </summary>
	bool afterDeathDialogLock;

	/// <summary>
	/// Handle kept so a new jump can stop the previous jump overlay before starting another.
	/// </summary>
	Coroutine jumpAnimCoroutine;

	/// <summary>
	/// Time.time of the last accepted slide and swing, used for the 0.7 s and 0.25 s cooldowns.
	/// </summary>
	float lastSlideTime;
	float lastSwingTime;

	/// <summary>
	/// Guards that stop a second copy of the same timer from starting while one is already counting
	/// down.
	/// </summary>
	bool doubleCoinsBonusRunning;
	bool immortalityBonusRunning;
	bool hitProtectionRunning;

	/// <summary>
	/// On a re-enable after the first run, hides the sword, resets the character and re-reads the
	/// anchor position from the transform that resetCharacter has just placed.
	/// </summary>
	private void OnEnable()
	{

		if (!firstRun)
		{
			swordAnimation.gameObject.SetActive(false);
			resetCharacter();
			characterPosition = transform.localPosition;
		}
	}


	// Use this for initialization
	void Start ()
	{
		// Components are fetched here rather than in Awake, so anything that calls into this class
		// before Start finds rigidBody and skeletonAnimation unset.
		meshRenderer = GetComponent<MeshRenderer>();

		rigidBody = GetComponent<Rigidbody2D>();
		skeletonAnimation = GetComponent<SkeletonAnimation>();

		// Both skeletons report completion to the same handler, which tells them apart by
		// animation name.
		skeletonAnimation.state.Complete += (trck) => OnAnimationComplete(trck);
		swordAnimation.state.Complete += (trck) => OnAnimationComplete(trck);

		swordAnimation.gameObject.SetActive(false);

		characterPosition = transform.localPosition;

		// Needs MainController.i.gameWorldController and its UI bars to exist already, because
		// resetCharacter hides them.
		resetCharacter();

		firstRun = false;
	}

	// Update is called once per frame
	void Update () 
	{
        // Input is read only while the world scrolls. jump, slide and swing also check this
        // themselves, so calls from other sources get the same guard.
        if (GameWorldController.IsWorldMoving())
        {
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
            {
                jump();
            }

            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
            {
                slide();
            }

            if(Input.GetKeyDown(KeyCode.K))
			{
                swing();
            }
        }

        // Every 20th frame (frame 20, 40, 60 …) the character is pushed back to the anchor's x and
        // z, keeping the current y. For example, with an anchor x of -5.97 and a body that has
        // drifted to -5.80, it is set back to -5.97.
        if(isMoving && Time.frameCount % 20 == 0)
		{
            characterPosition.y = transform.localPosition.y;
            transform.localPosition = characterPosition;
        }
	}

	/// <summary>
	/// Begins a run: it turns on the standing torso collider, starts the looping RUN animation and
	/// clears every state flag. It also ends the start-of-run immortality and re-arms the death
	/// dialog.
	/// </summary>
	public void StartMoving()
    {
        setActiveColliderByName(true, "TorsoCollider");
        setActiveColliderByName(false, "TorsoColliderDead");

        skeletonAnimation.state.SetAnimation(0, "RUN", true);

        isMoving = true;
        isImmortal = false;
        isDoubleJump = false;
        isOnTheGround = true;
        isInSlideLock = false;
        isSliding = false;
        isJump = false;
        isDead = false;
        afterDeathDialogLock = false;
    }

    /// <summary>
    /// With clearTrack false the current animation on track 0 keeps playing. The crash path uses
    /// this so the character stops without losing its pose.
    /// </summary>
    public void StopMoving(bool clearTrack = true)
	{
        if (clearTrack)
        {
            skeletonAnimation.state.ClearTrack(0);
        }

        isMoving = false;
    }

    /// <summary>
    /// Returns the character to its idle start state: it stops the run, hides both power-up bars,
    /// clears velocity and restores the collider set, animations, position and visibility. It also
    /// turns physics simulation back on.
    /// </summary>
    public void resetCharacter()
    {
        StopMoving();

        MainController.i.gameWorldController.doubleCoinsBarHolder.SetActive(false);
        MainController.i.gameWorldController.doubleCoinsIndicator.enabled = false;
        MainController.i.gameWorldController.imortalityBarHolder.SetActive(false);
        MainController.i.gameWorldController.immortalityIndicator.enabled = false;

        // Mass 2 is the idle value. pauseCharacter sets it to 0 and resumeCharacter sets it to 50.
        rigidBody.mass = 2f;
        rigidBody.velocity = Vector2.zero;
        rigidBody.WakeUp();

        // All box colliders are enabled and then both torso colliders are switched off again. Only
        // StartMoving turns the standing torso back on.
        setCollidersActive(true);
        setActiveColliderByName(false, "TorsoCollider");
        setActiveColliderByName(false, "TorsoColliderDead");


        // Empty animations are set on tracks 0 to 2 so each has a current entry, and the
        // GetCurrent(...).TimeScale lines after them do not hit a null entry.
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.state.SetEmptyAnimations(0);
        skeletonAnimation.state.SetEmptyAnimation(0, 0);
        skeletonAnimation.state.SetEmptyAnimation(1, 0);
        skeletonAnimation.state.SetEmptyAnimation(2, 0);

        skeletonAnimation.state.GetCurrent(0).TimeScale = 1;
        skeletonAnimation.state.GetCurrent(1).TimeScale = 1;
        skeletonAnimation.state.GetCurrent(2).TimeScale = 1;

        TrackEntry trackEntry = skeletonAnimation.state.GetCurrent(0);
        trackEntry.TimeScale = 10f;

        // STAND plays once and the looping Standing animation is queued after it with no delay.
        // The last line of this block then sets the current entry, STAND, back to normal speed.
        skeletonAnimation.state.SetAnimation(0, "STAND", false);


        skeletonAnimation.state.AddAnimation(0, "Standing", true, 0);

        skeletonAnimation.state.GetCurrent(0).TimeScale = 1;





        // Fixed start position. reviveCharacter overrides the x afterwards.
        transform.localPosition = new Vector3(-5.97f, -2.95f, 0f);

        // Stops a running blink so the renderer, forced on just below, is not hidden again by a
        // leftover cycle.
        if (blinkingCoroutine != null)
        {
            StopCoroutine(blinkingCoroutine);
        }

        meshRenderer.enabled = true;

        Physics2D.autoSimulation = true;
    }

    /// <summary>
    /// Pausing is refused once the character is dead.
    /// </summary>
    public bool CanPause { get => !isDead;}

    /// <summary>
    /// Undoes pauseCharacter: it restores the saved animation speed on track 0 and gives the body
    /// mass 50, which differs from the mass 2 set by resetCharacter.
    /// </summary>
    public void resumeCharacter()
    {
        skeletonAnimation.state.GetCurrent(0).TimeScale = prePauseTimeScale;

        rigidBody.mass = 50f;
        rigidBody.WakeUp();

    }

    /// <summary>
    /// Freezes track 0 and puts the rigidbody to sleep with zero mass. The current time scale is
    /// saved first so resumeCharacter can restore it.
    /// </summary>
    public void pauseCharacter()
    {
        Debug.Log("Pause character");
        prePauseTimeScale = skeletonAnimation.state.GetCurrent(0).TimeScale;
        skeletonAnimation.state.GetCurrent(0).TimeScale = 0;

        rigidBody.mass = 0;
        rigidBody.Sleep();
    }

    /// <summary>
    /// Runs the full reset and then places the character at x -13.97 instead of the -5.97 used by
    /// resetCharacter.
    /// </summary>
    public void reviveCharacter()
    {
        resetCharacter();

        transform.localPosition = new Vector3(-13.97f, -2.95f, 0f);
    }

    /// <summary>
    /// Waits until track 0 reaches the given frame, counted at 30 frames per second, then freezes
    /// the track only if the slide lock is still held. For example, frame 17 waits until a track
    /// time of about 0.567 s. A SlideExit that arrives first leaves the animation running.
    /// </summary>
    IEnumerator pauseAnimationAtFrame(int frame)
    {
        while (skeletonAnimation.state.GetCurrent(0).TrackTime < frame / 30f)
        {
            yield return new WaitForEndOfFrame();
        }
        if (isInSlideLock)
        {
            skeletonAnimation.state.GetCurrent(0).TimeScale = 0f;
        }
    }

    /// <summary>
    /// A positive delta moves the character left along x. For example, a delta of 0.5 shifts it
    /// from -5.97 to -6.47.
    /// </summary>
    public void moveCharacterTransform(float delta)
    {
        transform.localPosition -= new Vector3(delta, 0, 0);
    }

    /// <summary>
    /// Handles every trigger the character enters. The tag checks are separate ifs rather than an
    /// else chain, so each branch is tested against every trigger.
    /// </summary>
    void OnTriggerEnter2D(Collider2D trigger)
    {

        if (trigger.tag == "Immortality")
        {
            // Each pickup first loses its collider so it cannot be collected twice, plays its
            // tween, and after a delay is removed from the obstacle container's movables and
            // destroyed. The null check covers a trigger object destroyed during the wait.
            trigger.gameObject.GetComponent<Collectable>().disableCollider();
            StartCoroutine(lateObjectDestroyer(trigger.gameObject, 0.5f, () =>
            {
                if (trigger != null)
                {
                    MainController.i.gameWorldController.obstacleContainer.movables.Remove(trigger.gameObject.GetComponent<Movable>());

                }
            }));
            trigger.gameObject.GetComponent<DG.Tweening.DOTweenAnimation>().DOPlay();


            // Type 1 is the immortality timer. If one is already running, this pickup only plays
            // its sound and effects.
            StartCoroutine(startPowerUpCoroutine(1));
            SoundManager.i.playCharacterSound(SoundManager.CharacterSound.POWER_UP);

            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.USE_BONUS);
        }
        if (trigger.tag == "Life")
        {
            trigger.gameObject.GetComponent<Collectable>().disableCollider();
            StartCoroutine(lateObjectDestroyer(trigger.gameObject, 0.5f, () =>
            {
                if (trigger != null)
                {
                    MainController.i.gameWorldController.obstacleContainer.movables.Remove(trigger.gameObject.GetComponent<Movable>());

                }
            }));
            trigger.gameObject.GetComponent<DG.Tweening.DOTweenAnimation>().DOPlay();

            MainController.i.gameWorldController.addLife();

            SoundManager.i.playCharacterSound(SoundManager.CharacterSound.POWER_UP);
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.LIVES, AchievementsController.AchievementType.USE_BONUS);
        }
        if (trigger.tag == "DoubleCoin")
        {
            trigger.gameObject.GetComponent<Collectable>().disableCollider();
            StartCoroutine(lateObjectDestroyer(trigger.gameObject, 0.5f, () =>
            {
                if (trigger != null)
                {
                    MainController.i.gameWorldController.obstacleContainer.movables.Remove(trigger.gameObject.GetComponent<Movable>());

                }
            }));
            trigger.gameObject.GetComponent<DG.Tweening.DOTweenAnimation>().DOPlay();

            SoundManager.i.playCharacterSound(SoundManager.CharacterSound.POWER_UP);

            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.USE_BONUS);

            // Type 0 is the double-coin timer. A second pickup while it runs does not extend it.
            StartCoroutine(startPowerUpCoroutine(0));
        }
        if (trigger.tag == "Coin")
        {
            trigger.gameObject.GetComponent<Collectable>().disableCollider();
            StartCoroutine(lateObjectDestroyer(trigger.gameObject, 0.25f, () =>
			{
                if (trigger != null)
                {
                    MainController.i.gameWorldController.obstacleContainer.movables.Remove(trigger.gameObject.GetComponent<Movable>());
                }
            }));
            trigger.gameObject.GetComponent<DG.Tweening.DOTweenAnimation>().DOPlay();

            // Adds 2 during the double-coin power-up and 1 otherwise, and the label is refreshed
            // from the new total.
            MainController.i.gameWorldController.COINS_COLLECTED += (isDoubleCoins ? 2 : 1);
            MainController.i.gameWorldController.coinsText.text = "" + MainController.i.gameWorldController.COINS_COLLECTED;

            
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.COINS);
            SoundManager.i.playCharacterSound(SoundManager.CharacterSound.COIN);
        }
        // Entering a SlideEnter trigger mid-slide locks the slide, so jump is refused and the
        // completion handler does not end the slide. The slide pose then freezes at frame 17. The
        // trigger is switched off so it fires once.
        if (trigger.name == "SlideEnter" && !isInSlideLock && !isImmortal && isSliding)
        {
            isInSlideLock = true;

            StartCoroutine(pauseAnimationAtFrame(17));
            trigger.gameObject.SetActive(false);
        }

        // Releases the slide lock and restarts the frozen animation at normal speed. The SLIDE
        // animation can then complete and call afterSlideAnimation.
        if (trigger.name == "SlideExit" && isInSlideLock && !isImmortal)
        {
            isInSlideLock = false;


            skeletonAnimation.state.GetCurrent(0).TimeScale = 1;
        }
        // Enemy triggers: a tag that also contains Crash_Trip is not treated as an enemy. Any
        // other enemy hit clears the no-hits flag, even while immortal.
        if (trigger.gameObject.tag.StartsWith("Enemy") && !isDead)
        {
            if (trigger.gameObject.tag.Contains("Crash_Trip"))
            {
                //не считаем бревно как врага.
                return;
            }

            MainController.i.gameWorldController.noEnemyHits = false;

            // A life is taken only when not immortal and lives remain. The following check then
            // decides, from the count after removal, whether the character survives.
            if (!isImmortal && MainController.i.gameWorldController.LIVES > 0)
            {
                MainController.i.gameWorldController.removeLife();
            }

            // On survival the two-second hit protection (type 2) makes the character immortal.
            // Obstacle colliders on the trigger and on its parent are disabled so the same
            // obstacle cannot hit again, and the character blinks.
            if (isImmortal || MainController.i.gameWorldController.LIVES > 0)
            {
                if (!isImmortal)
                {
                    StartCoroutine(startPowerUpCoroutine(2));

                    SoundManager.i.playCharacterSound(SoundManager.CharacterSound.TAKE_DAMAGE);
                }
                var go = trigger.transform;
                if (go.GetComponent<Obstacle>() != null)
                {
                    go.GetComponent<Obstacle>().disableColliders();
                }

                blinkCharacter();

                // Reads the trigger's parent without a null check, so enemy triggers are expected
                // to sit under a parent object.
                var parent = trigger.transform.parent;
                if (parent.GetComponent<Obstacle>() != null)
                {
                    parent.GetComponent<Obstacle>().disableColliders();
                }
            }
            else
            {
                // Death: the standing and foot colliders are replaced by the dead torso collider,
                // the BUCHNUTIE animation plays, the world stops and the death dialog opens.
                isDead = true;
                setActiveColliderByName(false, "TorsoCollider");
                setActiveColliderByName(false, "FootRCollider");
                setActiveColliderByName(false, "FootLCollider");
                setActiveColliderByName(true, "TorsoColliderDead");

                skeletonAnimation.state.SetAnimation(0, "BUCHNUTIE", false);
                SoundManager.i.playCharacterSound(SoundManager.CharacterSound.TAKE_DAMAGE);

                MainController.i.stopGameWorld();
                showDialogAfterDeath();

                Debug.Log("Enemy kill me " + trigger.gameObject.name + " " + trigger.attachedRigidbody.name);
            }
        }
    }

    /// <summary>
    /// Shows the death dialog once per run. The continue dialog opens when the run's coins plus the
    /// saved coins reach the price for the current continue count. Otherwise the result dialog
    /// opens.
    /// </summary>
    void showDialogAfterDeath()
	{
        if (afterDeathDialogLock)
        {
            return;
        }

        afterDeathDialogLock = true;
        SoundManager.i.playCharacterSound(SoundManager.CharacterSound.DEFEAT);
        MainController.i.gameWorldController.pauseBtn.DOScale(0, 0.15f);
        // The price is looked up by continueCount, so that count must stay within the bounds of
        // GameConfig.continuePrices.
        if (MainController.i.gameWorldController.COINS_COLLECTED + PlayerController.Data.coins >= GameConfig.continuePrices[MainController.i.gameWorldController.continueCount])
        {
            MainController.i.gameWorldController.continueDialog.ShowDialog();
        }
        else
        {
            MainController.i.gameWorldController.resultDialog.ShowDialog();
        }
    }

    /// <summary>
    /// Handles physical contacts in a fixed order: sword hits on enemies, then obstacles (Crash
    /// tags), then ground. Here contact.otherCollider is this character's own collider and
    /// contact.collider belongs to the other object.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag.StartsWith("Enemy") && !isDead)
        {
            
            foreach (var contact in collision.contacts)
            {

                // A sword contact with an enemy kills it once: the enemy's isDead flag stops
                // repeat processing, and the loop stops at the first sword contact.
                if (contact.otherCollider.tag.StartsWith("Sword") && contact.collider.tag.StartsWith("Enemy"))
                {
                    Enemy scriptEnemy = collision.gameObject.GetComponent<Enemy>();
                    if (scriptEnemy.isDead)
                    {
                        break;
                    }
                    scriptEnemy.isDead = true;
                    Debug.Log("Hit enemy: " + contact.collider.gameObject.name + " " + contact.otherCollider.gameObject.name);



                    scriptEnemy.PlayDeathAnimation();


                    scriptEnemy.disableColliders();



                    scriptEnemy.bloodParticles.Play();

                    AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.KILL);
                    MainController.i.gameWorldController.ENEMIES_KILLED++;

                    SoundManager.i.playCharacterSound(SoundManager.CharacterSound.HIT_ENEMY);

                    break;
                }
            }
        }
        // Any contact that involves the sword collider ends the method here, so sword touches
        // never count as crashes or landings.
        foreach (var contact in collision.contacts)
        {
            if (contact.otherCollider.tag.StartsWith("Sword"))
            {
                return;
            }
        }

        // Crash obstacles: a Crash_Hole costs no life here and is never absorbed, so it falls
        // through to StopMoving and then to the Crash_Hole death branch below.
        if (collision.gameObject.tag.StartsWith("Crash") && !isDead)
        {
            if (collision.gameObject.tag.StartsWith("Crash_Trip"))
            {
                AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.TRIP);
            }


            if (!isImmortal && MainController.i.gameWorldController.LIVES > 0)
            {
                if (!collision.gameObject.tag.StartsWith("Crash_Hole"))
                {
                    MainController.i.gameWorldController.removeLife();
                }
            }

            // Surviving a non-hole crash, through immortality or remaining lives, starts hit
            // protection, disables the Obstacle colliders on the collider's parent and
            // grandparent, blinks, and returns. So the Crash_Trip and Crash_Bump deaths below are
            // reached only when out of lives and not immortal.
            if (isImmortal || MainController.i.gameWorldController.LIVES > 0)
            {
                if (!collision.gameObject.tag.StartsWith("Crash_Hole"))
                {
                    if (!isImmortal)
                    {
                        StartCoroutine(startPowerUpCoroutine(2));

                        SoundManager.i.playCharacterSound(SoundManager.CharacterSound.TAKE_DAMAGE);
                    }
                    // Reads the parent and the grandparent without null checks, so crash colliders
                    // are expected to sit two levels under their obstacle root.
                    var go = collision.transform.parent;

                    if (go.GetComponent<Obstacle>() != null)
                    {
                        go.GetComponent<Obstacle>().disableColliders();
                    }

                    var grandParent = collision.transform.parent.parent.gameObject;

                    if (grandParent.GetComponent<Obstacle>() != null)
                    {
                        grandParent.GetComponent<Obstacle>().disableColliders();
                    }
                    blinkCharacter();
                    return;
                }
            }

            // Reached only on a fatal crash or a Crash_Hole. Track 0 keeps playing so the death
            // branches below can choose the animation.
            Debug.Log("Crash... TAG: " + collision.gameObject.tag);
            StopMoving(false);
        }
        // Falling into a hole removes every life and switches off all four torso and foot
        // colliders. The character then falls with velocity (-1, -5), and the dialog opens at
        // once.
        if (collision.gameObject.tag == "Crash_Hole" && !isDead)
        {
            isDead = true;
            MainController.i.gameWorldController.removeAllLives();
            setActiveColliderByName(false, "TorsoCollider");
            setActiveColliderByName(false, "FootRCollider");
            setActiveColliderByName(false, "FootLCollider");
            setActiveColliderByName(false, "TorsoColliderDead");

            rigidBody.velocity = new Vector2(-1, -5);
            SoundManager.i.playCharacterSound(SoundManager.CharacterSound.TAKE_DAMAGE);

            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.FALL);

            skeletonAnimation.state.SetAnimation(0, "Standing", false);

            MainController.i.stopGameWorld();
            showDialogAfterDeath();
        }
        // A trip while not sliding drops the foot colliders. A feet or torso contact kills the
        // character: standing, it is thrown up with (2, 13.3) and plays PODKNUTIE. Sliding, the
        // slide pose is frozen at 0.4 s. The dead torso collider is switched on last.
        if (collision.gameObject.tag == "Crash_Trip" && !isDead)
        {
            if (!isSliding)
            {
                setActiveColliderByName(false, "FootRCollider");
                setActiveColliderByName(false, "FootLCollider");
            }

            foreach (var contact in collision.contacts)
            {
                if (contact.otherCollider.name == "FootLCollider" || contact.otherCollider.name == "FootRCollider" || contact.otherCollider.name == "TorsoCollider" ||
                    (isSliding && contact.otherCollider.name.StartsWith("Foot")))
                {
                    isDead = true;
                    setActiveColliderByName(false, "TorsoCollider");

                    Debug.Log("TRIP");
                    if (!isSliding)
                    {
                        rigidBody.velocity = new Vector2(2, 13.3f);
                        skeletonAnimation.state.SetAnimation(0, "PODKNUTIE", false);
                    }
					else
					{
                        skeletonAnimation.state.GetCurrent(0).TrackTime = 0.4f;
                        skeletonAnimation.state.GetCurrent(0).TimeScale = 0;
                    }

                    SoundManager.i.playCharacterSound(SoundManager.CharacterSound.TAKE_DAMAGE);

                    setActiveColliderByName(true, "TorsoColliderDead");
                }
            }
        }


        if (collision.gameObject.tag == "Crash_Bump" && !isDead)
        {
            isDead = true;
            Debug.Log("Crash bump");

            setActiveColliderByName(false, "TorsoCollider");
            setActiveColliderByName(false, "FootRCollider");
            setActiveColliderByName(false, "FootLCollider");
            setActiveColliderByName(true, "TorsoColliderDead");
            skeletonAnimation.state.SetAnimation(0, "BUCHNUTIE", false);


            SoundManager.i.playCharacterSound(SoundManager.CharacterSound.WALL_HIT);

            MainController.i.stopGameWorld();
            showDialogAfterDeath();
        }

        // Ground contacts are ignored while isJump is still set on a living character, so the
        // jump's first moments cannot count as a landing.
        if (collision.gameObject.tag.StartsWith("Ground"))
        {
            if (isJump && !isDead)
            {
                return;
            }

            // Only the exact Ground tag restores the third box collider to height 17. jump shrinks
            // it to 10.
            if (collision.gameObject.tag == "Ground")
            {
                boxColliders[2].size = new Vector2(boxColliders[2].size.x, 17.0f);
            }

            // After death, the dialog opens when the dead torso collider touches the ground, which
            // covers the trip fall. The dialog lock prevents repeats.
            if (isDead)
            {
                foreach (var contact in collision.contacts)
				{
                    if (contact.otherCollider.name == "TorsoColliderDead")
                    {
                        MainController.i.stopGameWorld();
                        showDialogAfterDeath();
                    }
                }
            }

            // A landing restarts RUN with a 0.3 s blend while the run is active, and Standing
            // otherwise. The air flags are cleared after it.
            if (!isOnTheGround && !isDead)
            {
                if (isMoving)
                {
                    skeletonAnimation.state.SetAnimation(0, "RUN", true).MixDuration = 0.3f;
                }
				else
				{
                    skeletonAnimation.state.SetAnimation(0, "Standing", true);
                }
            }
            isDoubleJump = false;
            isOnTheGround = true;
        }
    }

    /// <summary>
    /// Plays JUMP as an overlay on track 1, polling every frame. Landing or death fades it out at
    /// once. At animation time 0.27 (30% of 0.9) it clears isJump so ground contacts count again.
    /// From 0.81 onward it forces a downward velocity of 9.5 each frame and starts fading the
    /// track.
    /// </summary>
    IEnumerator jumpAnim()
    {
        skeletonAnimation.state.SetEmptyAnimation(1, 0.15f);
        TrackEntry trackEntryJump = skeletonAnimation.state.AddAnimation(1, "JUMP", false, 0);
        trackEntryJump.mixDuration = 0.2f;
        float whenToEnd = 0.9f;

        trackEntryJump.timeScale = 1f;

        while (trackEntryJump.AnimationTime <= whenToEnd)
        {
            if (isOnTheGround || isDead)
            {
                skeletonAnimation.state.SetEmptyAnimation(1, 0.25f);
                yield break;
            }

            if (trackEntryJump.AnimationTime >= whenToEnd * 0.3f)
            {
                isJump = false;
            }

            if (trackEntryJump.AnimationTime >= whenToEnd * 0.9f)
            {
                rigidBody.velocity = new Vector2(0, -9.5f);
                skeletonAnimation.state.SetEmptyAnimation(1, 0.25f);
            }

            yield return new WaitForEndOfFrame();
            if (isOnTheGround || isDead)
            {
                skeletonAnimation.state.SetEmptyAnimation(1, 0.25f);
                yield break;
            }
        }

        skeletonAnimation.state.SetEmptyAnimation(1, 0.25f);
    }

    /// <summary>
    /// Accepts a ground jump, or a single air jump that sets isDoubleJump. A third press in the air
    /// is ignored until a landing clears the flag. Jumps are refused while dead or in the slide
    /// lock.
    /// </summary>
    public void jump()
    {
        if (!GameWorldController.IsWorldMoving())
        {
            return;
        }

        if (isDead || isInSlideLock)
        {
            return;
        }

        if (!isOnTheGround && isDoubleJump)
        {
            return;
        }
        else if (!isOnTheGround)
        {
            isDoubleJump = true;
            SoundManager.i.playCharacterSound(SoundManager.CharacterSound.DOUBLE_JUMP);
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.DOUBLE_JUMP);
        }
		else
		{
            SoundManager.i.playCharacterSound(SoundManager.CharacterSound.JUMP);
            AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.JUMP);
        }

        isOnTheGround = false;
        isJump = true;

        // Stops the previous overlay coroutine first, so a double jump restarts the JUMP timing
        // instead of running two pollers on track 1.
        if (jumpAnimCoroutine != null)
        {
            StopCoroutine(jumpAnimCoroutine);
        }
        jumpAnimCoroutine = StartCoroutine(jumpAnim());

        // Shrinks the third box collider to height 10 for the airborne phase. A landing on the
        // Ground tag restores 17.
        boxColliders[2].size = new Vector2(boxColliders[2].size.x, 10.0f);
        // The second jump sets a stronger upward velocity, 10.5 instead of 8.5, and replaces the
        // current velocity instead of adding to it.
        if (!isDoubleJump)
        {
            rigidBody.velocity = new Vector2(0, 8.5f);
        }
        else
        {
            rigidBody.velocity = new Vector2(0, 10.5f);
        }

        // Jumping out of a slide ends it at once, restoring RUN or Standing and the torso
        // collider.
        if (isSliding)
        {
            afterSlideAnimation();
        }
    }

    /// <summary>
    /// A slide needs ground contact and at least 0.7 s since the last accepted slide. For example,
    /// a press at 3.5 s after one at 3.0 s is ignored.
    /// </summary>
    public void slide()
    {
        if (!GameWorldController.IsWorldMoving())
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        if (!isOnTheGround)
        {
            return;
        }

        if (Time.time - lastSlideTime < 0.7f)
        {
            return;
        }
        //Успех со слайдом.
        lastSlideTime = Time.time;

        AchievementsController.i.processAchievement(1, AchievementsController.AchievementType.SLIDE);
        SoundManager.i.playCharacterSound(SoundManager.CharacterSound.SLIDE);

        isSliding = true;
        // Both torso colliders are off during the slide, so only the remaining box colliders touch
        // obstacles. afterSlideAnimation restores the standing torso.
        setActiveColliderByName(false, "TorsoCollider");
        setActiveColliderByName(false, "TorsoColliderDead");
        skeletonAnimation.state.SetAnimation(0, "SLIDE", false);

        skeletonAnimation.state.GetCurrent(0).TimeScale = 1.45f;
    }

    /// <summary>
    /// Swings at most once per 0.25 s. The attack plays on track 2 over the run and fades out after
    /// 0.6 s, while the separate sword skeleton is shown and then hidden when its own animation
    /// completes.
    /// </summary>
    public void swing()
    {
        if (!GameWorldController.IsWorldMoving())
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        if (Time.time - lastSwingTime < 0.25f)
        {
            return;
        }

        lastSwingTime = Time.time;

        SoundManager.i.playCharacterSound(SoundManager.CharacterSound.ATTACK);

        skeletonAnimation.state.SetEmptyAnimation(2, 0.05f);
        TrackEntry trackEntry =  skeletonAnimation.state.AddAnimation(2, "Attack", false, 0);
        trackEntry.mixDuration = 0;

        skeletonAnimation.state.AddEmptyAnimation(2, 0.05f, 0.6f);

        swordAnimation.gameObject.SetActive(true);
        swordAnimation.state.SetAnimation(0, "animation", false);
    }

    /// <summary>
    /// Ends a slide: it restores RUN or Standing at normal speed, re-enables the standing torso
    /// collider and clears isSliding.
    /// </summary>
    private void afterSlideAnimation()
    {
        if (isMoving)
        {
            skeletonAnimation.state.SetAnimation(0, "RUN", true);
        }
        else
        {
            skeletonAnimation.state.SetAnimation(0, "Standing", false);
        }

        skeletonAnimation.state.GetCurrent(0).TimeScale = 1;

        setActiveColliderByName(true, "TorsoCollider");

        isSliding = false;
    }

    /// <summary>
    /// Shared completion handler for both skeletons: a finished SLIDE ends the slide unless the
    /// character is dead or in the slide lock, the sword skeleton hides itself, and a finished
    /// PODKNUTIE clears isSliding.
    /// </summary>
    private void OnAnimationComplete(TrackEntry trck)
    {
        if (trck.animation.name == "SLIDE" && !isDead && !isInSlideLock)
        {
            afterSlideAnimation();
        }

        if (trck.animation.name == "animation")
        {
            swordAnimation.gameObject.SetActive(false);
        }

        if (trck.animation.name == "PODKNUTIE")
        {
            isSliding = false;
        }
    }

    void setCollidersActive(bool active)
    {
        foreach (BoxCollider2D collider in boxColliders)
        {
            collider.enabled = active;
        }
    }

    /// <summary>
    /// Switches every box collider whose name matches, so duplicate names all change together. An
    /// unknown name changes nothing.
    /// </summary>
    void setActiveColliderByName(bool active, string name)
    {
        foreach (BoxCollider2D collider in boxColliders)
        {
            if (collider.name == name)
            {
                collider.enabled = active;
            }
        }
    }

    //0 - бонус
    //1 - жевачка
    //2 - из=за удара об препятствие.
    IEnumerator startPowerUpCoroutine(int type)
    {
        // Each timer turns its duration in seconds into a frame count using the current
        // Time.deltaTime and shrinks a 234-wide bar by an equal share each frame. For example, 5 s
        // at a deltaTime of 0.02 gives 250 steps of 0.936. Frames while the pause dialog is
        // visible are not counted.
        int steps = 0;
        float displayWidth = 0;
        float widthDelta = 0;
        if (type == 0)
        {
            if (doubleCoinsBonusRunning)
            {
                yield break;
            }

            doubleCoinsBonusRunning = true;
            MainController.i.gameWorldController.doubleCoinsIndicator.enabled = true;
            MainController.i.gameWorldController.doubleCoinsBarHolder.SetActive(true);
            isDoubleCoins = true;
            // The double-coin duration grows with the player's upgrade level by
            // powerUpUpgradeIncSec per level.
            steps = GameConfig.powerUpDurationSec + PlayerController.Data.doubleCoinsUpgradeLevel * GameConfig.powerUpUpgradeIncSec;
            steps = (int)(steps / Time.deltaTime);
            displayWidth = 234;
            widthDelta = displayWidth / steps;
            MainController.i.gameWorldController.doubleCoinsBar.sizeDelta = new Vector2(displayWidth, 53);

            for (int i = 0; i < steps; i++)
            {
                MainController.i.gameWorldController.doubleCoinsBar.sizeDelta -= new Vector2(widthDelta, 0);
                yield return new WaitForEndOfFrame();

                while (MainController.i.gameWorldController.pauseDialog.dialogVisible)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            MainController.i.gameWorldController.doubleCoinsBar.sizeDelta = new Vector2(0, 53);
            isDoubleCoins = false;
            MainController.i.gameWorldController.doubleCoinsBarHolder.SetActive(false);
            MainController.i.gameWorldController.doubleCoinsIndicator.enabled = false;
            doubleCoinsBonusRunning = false;
        }
        else if (type == 1)
        {
            if (immortalityBonusRunning)
            {
                yield break;
            }

            immortalityBonusRunning = true;
            MainController.i.gameWorldController.immortalityIndicator.enabled = true;



            MainController.i.gameWorldController.imortalityBarHolder.SetActive(true);
            isImmortal = true;
            steps = GameConfig.powerUpDurationSec + PlayerController.Data.immortalityUpgradeLevel * GameConfig.powerUpUpgradeIncSec;
            steps = (int)(steps / Time.deltaTime);
            displayWidth = 234;
            widthDelta = displayWidth / steps;
            MainController.i.gameWorldController.imortalityBar.sizeDelta = new Vector2(displayWidth, 53);

            for (int i = 0; i < steps; i++)
            {
                MainController.i.gameWorldController.imortalityBar.sizeDelta -= new Vector2(widthDelta, 0);
                yield return new WaitForEndOfFrame();

                while (MainController.i.gameWorldController.pauseDialog.dialogVisible)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            MainController.i.gameWorldController.imortalityBar.sizeDelta = new Vector2(0, 53);
            isImmortal = false;
            MainController.i.gameWorldController.imortalityBarHolder.SetActive(false);
            MainController.i.gameWorldController.immortalityIndicator.enabled = false;
            immortalityBonusRunning = false;
        }
        else if (type == 2)
        {
            // Hit protection lasts 2 s, for example 100 steps of 2.34 at a deltaTime of 0.02, and
            // shares the immortality bar. An immortality power-up starting meanwhile ends this
            // loop early, and the bar and flag are left to that power-up.
            if (hitProtectionRunning)
            {
                yield break;
            }

            hitProtectionRunning = true;
            MainController.i.gameWorldController.immortalityIndicator.enabled = true;
            MainController.i.gameWorldController.imortalityBarHolder.SetActive(true);
            isImmortal = true;
            steps = 2;
            steps = (int)(steps / Time.deltaTime);
            displayWidth = 234;
            widthDelta = displayWidth / steps;
            MainController.i.gameWorldController.imortalityBar.sizeDelta = new Vector2(displayWidth, 53);

            for (int i = 0; i < steps && !immortalityBonusRunning; i++)
            {
                MainController.i.gameWorldController.imortalityBar.sizeDelta -= new Vector2(widthDelta, 0);
                yield return new WaitForEndOfFrame();

                while (MainController.i.gameWorldController.pauseDialog.dialogVisible)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            if (!immortalityBonusRunning)
            {
                MainController.i.gameWorldController.imortalityBar.sizeDelta = new Vector2(0, 53);
                isImmortal = false;
                MainController.i.gameWorldController.imortalityBarHolder.SetActive(false);
                MainController.i.gameWorldController.immortalityIndicator.enabled = false;
            }
            hitProtectionRunning = false;
        }

        // Reached by every branch that was not already running, including a hit protection cut
        // short by immortality.
        SoundManager.i.playCharacterSound(SoundManager.CharacterSound.POWER_UP_OFF);
    }

    /// <summary>
    /// Waits the given seconds, runs the callback, then waits for the end of the frame before
    /// destroying the object, so the callback still sees the object alive.
    /// </summary>
    IEnumerator lateObjectDestroyer(GameObject go, float timeToDestroy, System.Action onComplete = null)
    {
        yield return new WaitForSeconds(timeToDestroy);

        if (onComplete != null)
        {
            onComplete();
        }
        yield return new WaitForEndOfFrame();
        Destroy(go);
    }

    IEnumerator lateObjectDestroyerPool(GameObject go, float timeToDestroy, System.Action onComplete = null)
    {
        yield return new WaitForSeconds(timeToDestroy);

        if (onComplete != null)
        {
            onComplete();
        }
        yield return new WaitForEndOfFrame();
        Destroy(go);
    }

    Coroutine blinkingCoroutine;

    /// <summary>
    /// Restarts the blink from the beginning when hit again during a blink.
    /// </summary>
    public virtual void blinkCharacter()
    {
        if (blinkingCoroutine != null)
        {
            StopCoroutine(blinkingCoroutine);
        }

        blinkingCoroutine = StartCoroutine(CharacterBlinking());
    }

    /// <summary>
    /// Ten off-and-on cycles of 0.05 s each give about 1 s of blinking, and the renderer ends
    /// enabled.
    /// </summary>
    IEnumerator CharacterBlinking()
    {
        for (int i = 0; i < 10; i++)
        {
            meshRenderer.enabled = false;
            yield return new WaitForSeconds(0.05f);
            meshRenderer.enabled = true;
            yield return new WaitForSeconds(0.05f);
        }
    }

}
