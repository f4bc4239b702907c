/*
 * Runs one blob, human or AI, in an arena game. An outside caller drives each frame through
 * UpdateMe, which turns the body toward its target rotation, ticks the cooldowns of the current
 * form, runs camera or AI logic and eases the body scale toward the size its mass implies. Mass
 * changes only through EatFood, which then recomputes movement speed, the name label layout and
 * the boost force, so speed, size and camera zoom all follow from currentMass. Physics callbacks
 * handle food, power-ups, bombs, portals and contacts between players, passing
 * player-versus-player outcomes to GameManager. Initialize starts each life: it places the blob,
 * resets its state and picks its colors for the current game mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Circle is the normal form that eats, boosts and throws bombs; Ghost is the timed form
    /// entered through a GhostBonus pickup.
    /// </summary>
    public enum CharacterType 
    { 
        Circle = 0,
        Ghost = 1
    }

    public enum PlayerType
    {
        Player = 0,
        AI = 1
    }

    public enum TeamModeColor
    {
        Blue = 0,
        Red = 1
    }

    public enum TagModeColor
    {
        Blue = 0,
        Red = 1,
        Green = 2,
        Purple = 3
    }

    /// <summary>
    /// Recomputed from mass in CheckInfo and forced to zero on death; Move scales every push by it.
    /// </summary>
    public float currentMovementSpeed = 0f;

    /// <summary>
    /// Recomputed each frame in CheckPlayerSize from the gap between the current and the wanted
    /// scale.
    /// </summary>
    private float cellSizeLerpSpeed = 0f;

    /// <summary>
    /// Base body color picked in Initialize; the shield and ghost-end flashes restore this after
    /// each blink.
    /// </summary>
    private Color currentColor;

    /// <summary>
    /// Target that UpdateMe slerps the body toward; Move sets it and Initialize resets it to the
    /// current rotation.
    /// </summary>
    private Quaternion newRotation;

    private bool isMove = false;
    private bool isDeath = false;

    /// <summary>
    /// Set to 2.6 in Initialize; CheckEyePosition mirrors it to the negative value when the body
    /// faces left.
    /// </summary>
    private float startEyeYPosition = 0f;

    private Vector2 newMouthScale;

    /// <summary>
    /// Whichever collider matches the current form; ChangeCharacterType swaps it and OnDeath
    /// disables it.
    /// </summary>
    private Collider2D thisCollider;

    /// <summary>
    /// Keeps the ghost-end blinking alive; clearing it ends the GhostEndAnimation loop after its
    /// current blink.
    /// </summary>
    private bool isGhostEndAnim = false;

    /// <summary>
    /// Blocks a second portal entry until PortalAnimation has finished.
    /// </summary>
    private bool inPortal = false;

    public bool isSlowMove = false;

    [SerializeField] private LayerMask foodLayerMask;
    [SerializeField] private Rigidbody2D rb;
    [SerializeField] private CircleCollider2D circleCollider;
    [SerializeField] private PolygonCollider2D ghostCollider;
    /// <summary>
    /// This blob's own bomb collider, so its own bomb never slows it in OnTriggerEnter2D.
    /// </summary>
    [SerializeField] private Collider2D bombCollider;
    [SerializeField] private Color shieldColor;
    [SerializeField] private float sizeMultiplier;
    [SerializeField] private Sprite circlePlayerSprite;
    [SerializeField] private Sprite ghostPlayerSprite;
    [SerializeField] private float ghostTime;
    [SerializeField] private float ghostMovementSpeedMultiplier;
    [SerializeField] private float ghostSlowMovementSpeedMultiplier;
    /// <summary>
    /// Impulse strength for Boost and, doubled, for portal exits; CheckBoostSpeed rewrites it from
    /// mass.
    /// </summary>
    [SerializeField] private int boostSpeed;
    [SerializeField] private TrailRenderer thisTrailRenderer;
    [SerializeField] private Bomb myBomb;

    /// <summary>
    /// Mass each life starts with; CheckCameraSize also divides by it, so it has to be non-zero.
    /// </summary>
    public int minMass;

    /// <summary>
    /// Set from outside; while true, CheckCrown shows the crown on the Circle form.
    /// </summary>
    public bool isFirst = false;

    public float timeAlive = 0f;
    public float absorbTimer = 0f;
    public float boostTimer = 0f;
    public float bombTimer = 0f;
    /// <summary>
    /// Time left on the bomb slowdown; it only counts down while in Ghost form.
    /// </summary>
    public float slowMoveTimer;

    public int totalKill = 0;

    public float rotationSpeed;
    public float startMovementSpeed;
    public float minMovementSpeed;
    public float minGhostTime;

    public SpriteRenderer playerBodyRenderer;
    public SpriteRenderer eyeRenderer;
    public SpriteRenderer crownRenderer;
    public Animator playerBodyAnimator;
    public Transform characterTransform;

    public int currentMass;
    public int maxScore;

    public string name;
    public TextMesh nickNameTextMesh;

    public int bombCount = 0;

    [HideInInspector] public PlayerController.CharacterType currentCharacterType = PlayerController.CharacterType.Circle;
    [HideInInspector] public PlayerController.PlayerType playerType;
    [HideInInspector] public PlayerController.TeamModeColor currentTeamModeColor = PlayerController.TeamModeColor.Blue;
    /// <summary>
    /// Tag color this blob takes on at its next Initialize; TakingDamage sets it to the killer's
    /// color.
    /// </summary>
    [HideInInspector] public PlayerController.TagModeColor temporaryTagModeColor = PlayerController.TagModeColor.Blue;
    [HideInInspector] public PlayerController.TagModeColor currentTagModeColor = PlayerController.TagModeColor.Blue;
    [HideInInspector] public AiController aiController;
    /// <summary>
    /// Tie-breaker in OnCollisionStay2D, so only one of two touching blobs reports their contact.
    /// </summary>
    [HideInInspector] public int playerIndex = 0;
    /// <summary>
    /// While true, TakingDamage by another player does nothing and GhostBonus pickups are ignored;
    /// ShieldOff clears it a short time after spawning.
    /// </summary>
    public bool isHaveShield = true;
    [HideInInspector] public bool isCanThrowBomb;
    [HideInInspector] public bool isCanBoost;
    [HideInInspector] public float ghostTimer;
    [HideInInspector] public List<XpFood> myXpFoods = new List<XpFood>();

    /// <summary>
    /// Cap for the mass used in the size, camera, boost and label formulas; currentMass itself can
    /// grow past it.
    /// </summary>
    public int maxMass;
    public Vector2 defaultPlayerSize;

    /// <summary>
    /// Turns an input in the x/z plane into a Z angle in degrees, 0 to 360, counterclockwise from
    /// the right. The shared factor of 360 goes away when the vector is normalized, so only
    /// direction counts. Example: (0,0,1) gives 90; (0,0,-1) also measures 90 from Vector2.Angle,
    /// and because z is negative it becomes 270.
    /// </summary>
    private float GetAngle2DFloat(Vector3 vector)
    {
        Vector3 vector3 = new Vector2(vector.x * 360f, vector.z * 360f);
        vector3.Normalize();
        float value = Vector2.Angle(Vector2.right, vector3);

        // Vector2.Angle only returns 0 to 180, so a negative z is mirrored into the lower half of
        // the circle.
        if (vector.z < 0f)
            value = 360f - value;

        return value;
    }

    /// <summary>
    /// Scheduled by Death for AI blobs and cancelled again inside Initialize.
    /// </summary>
    void AiSpawnAgain()
    {
        gameObject.SetActive(true);
        Initialize();
    }

    /// <summary>
    /// The final step of dying, called from OnDeath. The player ends the match through GameManager;
    /// an AI tells its controller and comes back 8 seconds later.
    /// </summary>
    private void Death(int lastScore)
    {
        gameObject.SetActive(false);

        if (playerType == PlayerType.Player)
        {
            InGameUIManager.instance.pauseButton.interactable = true;
            GameManager.instance.EndGame(lastScore, totalKill, timeAlive);
        }

        else
        {
            aiController.OnDeath();
            Invoke("AiSpawnAgain", 8f);
        }
    }

    /// <summary>
    /// Player-only spawn shield blink: every 0.12 seconds it swaps between shieldColor and the base
    /// color, and it starts a new copy of itself until ShieldOff clears isHaveShield. AI blobs get
    /// no blink.
    /// </summary>
    IEnumerator ShieldAnimation()
    {
        if (playerType == PlayerType.Player)
        {
            yield return new WaitForSeconds(0.12f);

            playerBodyRenderer.color = shieldColor;

            yield return new WaitForSeconds(0.12f);

            playerBodyRenderer.color = currentColor;

            if (isHaveShield)
                StartCoroutine(ShieldAnimation());
        }
    }

    /// <summary>
    /// Same blink pattern as the shield, used during the final minGhostTime seconds of Ghost form;
    /// ChangeCharacterType ends it by clearing isGhostEndAnim.
    /// </summary>
    IEnumerator GhostEndAnimation()
    {
        yield return new WaitForSeconds(0.12f);

        playerBodyRenderer.color = shieldColor;

        yield return new WaitForSeconds(0.12f);

        playerBodyRenderer.color = currentColor;

        if (isGhostEndAnim)
            StartCoroutine(GhostEndAnimation());
    }

    /// <summary>
    /// Shrinks the given renderer toward zero scale and then grows it back to one. Each frame lerps
    /// from the current scale with a growing t, so the change speeds up; t passes 1 after about 1/3
    /// second for the shrink and 1/2 second for the growth. Clearing inPortal at the end lets the
    /// next portal work again.
    /// </summary>
    IEnumerator PortalAnimation(SpriteRenderer animGo)
    {
        Vector2 mLastScale = Vector2.one;
        Vector2 mNewScale = Vector2.zero;

        for (float t = 0f; t < 1f;)
        {
            if (animGo != null)
                animGo.transform.localScale = Vector2.Lerp(animGo.transform.localScale, mNewScale, t);

            yield return null;
            t += Time.deltaTime * 3f;
        }

        mNewScale = mLastScale;
        for (float t = 0f; t < 1f;)
        {
            if (animGo != null)
                animGo.transform.localScale = Vector2.Lerp(animGo.transform.localScale, mNewScale, t);

            yield return null;
            t += Time.deltaTime * 2f;
        }

        inPortal = false;
    }

    /// <summary>
    /// After 0.2 seconds the blob is pushed out at twice the boost force, along the joystick
    /// direction or, for an AI or with no joystick input, in a random direction.
    /// </summary>
    IEnumerator EnterPortal()
    {
        // Set before anything else so that more portal triggers during the 0.2 second wait cannot
        // start this twice.
        inPortal = true;
        StartCoroutine(PortalAnimation(playerBodyRenderer));

        yield return new WaitForSeconds(0.2f);

        // The joystick is read even for AI blobs, but the condition below sends AI blobs down the
        // random branch anyway.
        var mInputVector = InGameUIManager.instance.moveJoystick.InputDirection;
        if (playerType == PlayerType.AI || mInputVector == Vector3.zero || !InGameUIManager.instance.moveJoystick.isClicked)
        {
            // x and z are each random in -1 to 1, giving a random exit angle through
            // GetAngle2DFloat.
            mInputVector = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
            Vector2 wallJumpVector = Quaternion.AngleAxis(GetAngle2DFloat(mInputVector), Vector3.forward) * Vector3.right;
            rb.AddForce(wallJumpVector * boostSpeed * 2, ForceMode2D.Impulse);
        }

        else
        {
            Vector2 wallJumpVector = Quaternion.AngleAxis(GetAngle2DFloat(mInputVector), Vector3.forward) * Vector3.right;
            rb.AddForce(wallJumpVector * boostSpeed * 2, ForceMode2D.Impulse);
        }
    }

    void ShieldOff()
    {
        isHaveShield = false;
    }

    /// <summary>
    /// Shuts the blob down before Death deactivates it: boosting and bombing are disabled, the
    /// collider is switched off so no more contacts or pickups register, and speed is set to zero,
    /// which CheckInfo keeps while isDeath is set.
    /// </summary>
    void OnDeath(int lastScore)
    {
        isDeath = true;
        isCanBoost = false;
        isCanThrowBomb = false;
        thisCollider.enabled = false;
        currentMovementSpeed = 0f;

        if (playerType == PlayerType.Player)
        {
            InGameUIManager.instance.pauseButton.interactable = false;
        }

        Death(lastScore);
    }

    /// <summary>
    /// Same angle as GetAngle2DFloat, returned as a rotation about Z for the body to face the
    /// input.
    /// </summary>
    private Quaternion GetAngle2DQuaternion(Vector3 vector)
    {
        Vector3 vector3 = new Vector2(vector.x * 360f, vector.z * 360f);
        vector3.Normalize();
        float value = Vector2.Angle(Vector2.right, vector3);

        if (vector.z < 0f)
            value = 360f - value;

        return Quaternion.Euler(0f, 0f, value);
    }

    /// <summary>
    /// Player-only camera zoom. The target size is 37 + m/50 - 0.006m, so 37 + 0.014m, with m
    /// capped at maxMass; for example m = 1000 gives 37 + 20 - 6 = 51. The zoom rate grows with the
    /// gap between currentMass and the scale times sizeMultiplier, divided by minMass, so the
    /// camera moves faster while the body is still growing or shrinking.
    /// </summary>
    private void CheckCameraSize()
    {
        float cameraSize = 0f;

        if (currentMass >= maxMass)
        {
            cameraSize = 37f + maxMass / 50f;
            cameraSize -= maxMass * 0.006f;
        }
          
        else
        {
            cameraSize = 37f + currentMass / 50f;
            cameraSize -= currentMass * 0.006f;
        }

        float cameraSizeNow = GameManager.instance.mainCamera.orthographicSize;
        float mTemporaryScale = characterTransform.localScale.x * sizeMultiplier;
        float speedBySize = (Mathf.Abs(currentMass - mTemporaryScale) / minMass) * 0.15f;
        GameManager.instance.mainCamera.orthographicSize = Mathf.MoveTowards(cameraSizeNow, cameraSize, Time.deltaTime * speedBySize);
    }

    /// <summary>
    /// Eases the body toward GetCellSize at a rate of 20 times the remaining gap per second,
    /// recomputed every frame. For example, a gap of 2 moves at 40 units per second and slows down
    /// as it closes.
    /// </summary>
    private void CheckPlayerSize()
    {
        float cellSize = characterTransform.localScale.x;
        float mGetCellSize = GetCellSize();

        cellSizeLerpSpeed = Mathf.Abs(mGetCellSize - cellSize) * 20f;

        Vector2 cellScale = new Vector2(mGetCellSize, mGetCellSize);
        characterTransform.localScale = Vector2.MoveTowards(characterTransform.localScale, cellScale, Time.deltaTime * cellSizeLerpSpeed);
    }

    private void CheckEyePosition()
    {
        Vector3 mPlayerRotation = characterTransform.localEulerAngles;

        // localEulerAngles gives z in 0 to 360, so these two ranges mean the body faces the right
        // half.
        if (mPlayerRotation.z >= 0f && mPlayerRotation.z <= 90f || mPlayerRotation.z >= 270f && mPlayerRotation.z <= 360f)
        {
            eyeRenderer.transform.localPosition = Vector2.MoveTowards(eyeRenderer.transform.localPosition, new Vector2(eyeRenderer.transform.localPosition.x, startEyeYPosition), Time.deltaTime * 40f);
            eyeRenderer.transform.localEulerAngles = new Vector2(0f, 0f);
        }

        else
        {
            eyeRenderer.transform.localPosition = Vector2.MoveTowards(eyeRenderer.transform.localPosition, new Vector2(eyeRenderer.transform.localPosition.x, startEyeYPosition * -1f), Time.deltaTime * 40f);
            // When facing left, the eye is moved to the opposite side and flipped 180 degrees
            // about X, so it stays upright on the rotated body.
            eyeRenderer.transform.localEulerAngles = new Vector2(180f, 0f);
        }
    }

    /// <summary>
    /// Switches the sprite, the active collider, the eye placement and the animator between forms.
    /// Circle also ends the ghost blink and any bomb slowdown and recomputes speed through
    /// CheckInfo. Ghost starts the ghostTime countdown.
    /// </summary>
    private void ChangeCharacterType(PlayerController.CharacterType characterType)
    {
        switch (characterType)
        {
            case PlayerController.CharacterType.Circle:

                currentCharacterType = PlayerController.CharacterType.Circle;

                playerBodyRenderer.sprite = circlePlayerSprite;

                eyeRenderer.transform.localPosition = new Vector2(-0.25f, eyeRenderer.transform.localPosition.y);

                circleCollider.enabled = true;
                ghostCollider.enabled = false;

                thisCollider = circleCollider;

                isGhostEndAnim = false;
                isSlowMove = false;
                slowMoveTimer = 0f;

                playerBodyAnimator.enabled = true;

                CheckInfo();
                break;

            case PlayerController.CharacterType.Ghost:

                playerBodyAnimator.enabled = false;

                currentCharacterType = PlayerController.CharacterType.Ghost;

                playerBodyRenderer.sprite = ghostPlayerSprite;

                eyeRenderer.transform.localPosition = new Vector2(0f, startEyeYPosition);
                eyeRenderer.transform.localEulerAngles = new Vector2(0f, 0f);

                // Gives a small push at 45 degrees (x and z both 1). Because the form is now
                // Ghost, it also sets newRotation to identity, so the ghost turns upright.
                Move(Vector3.one);  

                circleCollider.enabled = false;
                ghostCollider.enabled = true;

                thisCollider = ghostCollider;

                ghostTimer = ghostTime;
                isGhostEndAnim = false;

                CheckInfoCanvas();
                break;
        }
    }

    /// <summary>
    /// Runs only while in Ghost form. It starts the end blink once when under minGhostTime seconds
    /// remain, and goes back to Circle in the frame after the timer reaches zero. absorbTimer and
    /// the bomb slowdown also tick here only, so they pause while in Circle form.
    /// </summary>
    void CheckGhostTimer()
    {
        if (ghostTimer > 0f)
        {
            ghostTimer -= Time.deltaTime;
            if (ghostTimer < minGhostTime && !isGhostEndAnim)
            {
                isGhostEndAnim = true;
                StartCoroutine(GhostEndAnimation());
            }
        }
        else
        {
            ghostTimer = 0f;
            ChangeCharacterType(PlayerController.CharacterType.Circle);
        }

        if (absorbTimer > 0f)
            absorbTimer -= Time.deltaTime;
        else
            absorbTimer = 0f;

        if (slowMoveTimer > 0f)
            slowMoveTimer -= Time.deltaTime;
        else
        {
            slowMoveTimer = 0f;
            isSlowMove = false;
        }
    }

    /// <summary>
    /// Called only while boosting is blocked, so it finishes the 2.5 second cooldown set by Boost
    /// and then allows boosting again.
    /// </summary>
    void CheckBoostTimer()
    {
        if (boostTimer > 0f)
            boostTimer -= Time.deltaTime;
        else
        {
            boostTimer = 0f;
            isCanBoost = true;
        }   
    }

    /// <summary>
    /// Same cooldown pattern for the 5 second wait that ThrowBomb sets.
    /// </summary>
    void CheckBombTimer()
    {
        if (bombTimer > 0f)
            bombTimer -= Time.deltaTime;
        else
        {
            bombTimer = 0f;
            isCanThrowBomb = true;
        }
    }

    void DisableTrail()
    {
        thisTrailRenderer.enabled = false;
    }

    /// <summary>
    /// Frame entry point, called from outside rather than through Update. The slerp is unclamped,
    /// so a large deltaTime times rotationSpeed can overshoot the target.
    /// </summary>
    public void UpdateMe()
    {
        characterTransform.rotation = Quaternion.SlerpUnclamped(characterTransform.rotation, newRotation, Time.deltaTime * rotationSpeed);

        CheckCharacterType();
        CheckPlayerType();
        CheckPlayerSize();
        CheckCrown();
    }

    /// <summary>
    /// A zero input does nothing, so the blob keeps its last target rotation. The push is an
    /// impulse scaled by deltaTime, so calling it every frame acts like a steady force. Ghost speed
    /// uses one of two multipliers depending on the bomb slowdown.
    /// </summary>
    public void Move(Vector3 inputVector)
    {
        if(inputVector != Vector3.zero)
        {
            Vector2 wallJumpVector = Quaternion.AngleAxis(GetAngle2DFloat(inputVector), Vector3.forward) * Vector3.right;
            Vector2 relativeMoveVector;

            if (currentCharacterType == CharacterType.Circle)
            {
                relativeMoveVector = wallJumpVector * currentMovementSpeed * Time.deltaTime;
            }

            else
            {
                if (isSlowMove)
                    relativeMoveVector = wallJumpVector * (currentMovementSpeed * ghostSlowMovementSpeedMultiplier) * Time.deltaTime;
                else
                    relativeMoveVector = wallJumpVector * (currentMovementSpeed * ghostMovementSpeedMultiplier) * Time.deltaTime;
            }

            rb.AddForce(relativeMoveVector, ForceMode2D.Impulse);

            if (currentCharacterType == CharacterType.Circle)
               newRotation = GetAngle2DQuaternion(inputVector);
            else
               newRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Negative xp is allowed (Boost uses it to pay mass); mass is kept at zero or above. maxScore
    /// keeps the highest mass of this life, and it is what gets reported on death.
    /// </summary>
    public void EatFood(int xp)
    {
        currentMass += xp;
        if (currentMass < 0)
            currentMass = 0;

        if (maxScore < currentMass)
            maxScore = currentMass;

        CheckInfo();
        CheckBoostSpeed();
    }

    public void CheckInfo()
    {
        if (!isDeath)
        {
            // Linear slowdown with mass, then floored. Example: startMovementSpeed 30 and mass 500
            // give 30 - 10.5 = 19.5.
            currentMovementSpeed = startMovementSpeed - currentMass * 0.021f;

            if (currentMovementSpeed < minMovementSpeed)
                currentMovementSpeed = minMovementSpeed;
        }

        CheckInfoCanvas();

        if (playerType == PlayerType.Player)
        {
            InGameUIManager.instance.CheckScoreText();
            // The human player gets 7% extra, applied after the floor, so its speed can end up
            // above minMovementSpeed.
            currentMovementSpeed *= 1.07f;
        }
    }

    /// <summary>
    /// With no attacker this is a death by the environment and ignores the shield. With an
    /// attacker, a shielded blob is untouched. Otherwise the killer gains a bomb and, if it is not
    /// a ghost, some of the victim's mass: 55% for a human and 65% for an AI, so a mass of 400
    /// gives 220 or 260.
    /// </summary>
    public void TakingDamage(PlayerController otherPlayer = null)
    {
        if (otherPlayer == null)
        {
            // Kept before the reset, because OnDeath reports this value as the final score.
            int score = maxScore;

            currentMass = 0;
            maxScore = 0;

            OnDeath(score);
        }

        else
        {
            if (!isHaveShield)
            {
                otherPlayer.bombCount++;
                if (otherPlayer.playerType == PlayerType.Player)
                {
                    InGameUIManager.instance.ShowCustomNotification(InGameUIManager.NotificationType.KillNotification, name, PlayerController.TagModeColor.Red);
                    otherPlayer.totalKill++;
                }

                int score = maxScore;
                int lastCurrentMass = currentMass;

                currentMass = 0;
                maxScore = 0;

                if(otherPlayer.currentCharacterType != CharacterType.Ghost)
                {
                    if (otherPlayer.playerType == PlayerType.Player)
                        otherPlayer.EatFood(Mathf.RoundToInt(lastCurrentMass * 0.55f));

                    else if (otherPlayer.playerType == PlayerType.AI)
                        otherPlayer.EatFood(Mathf.RoundToInt(lastCurrentMass * 0.65f));
                }

                switch (GameManager.instance.currentGameMode)
                {
                    case GameManager.GameMode.Teams:
                        break;

                    case GameManager.GameMode.Tag:
                        // Takes effect at the next Initialize, which copies it into
                        // currentTagModeColor, so the victim respawns in the killer's tag color.
                        temporaryTagModeColor = otherPlayer.currentTagModeColor;
                        break;
                }

                OnDeath(score);
            }
        }

    }

    /// <summary>
    /// Scale for the current mass: (mass + sizeMultiplier/2) / sizeMultiplier, limited to the range
    /// from 0.5 to maxMass/sizeMultiplier. Example with sizeMultiplier 100: mass 150 gives (150 +
    /// 50) / 100 = 2.
    /// </summary>
    public float GetCellSize() 
    { 
        float cellSize = (currentMass + sizeMultiplier / 2f) / sizeMultiplier;

        if (cellSize < 0.5f)
            return 0.5f;

        else if (cellSize > GetMaxCellSize())
            return GetMaxCellSize();

        return cellSize;
    }

    public float GetMaxCellSize() { return maxMass / sizeMultiplier;  }

    /// <summary>
    /// Circle only, once every 2.5 seconds. A human boosts along the joystick. An AI boosts along
    /// its move vector when attacking and the opposite way otherwise. With no direction the blob
    /// boosts at random.
    /// </summary>
    public void Boost()
    {
        if (isCanBoost && currentCharacterType == CharacterType.Circle)
        {
            boostTimer = 2.5f;
            isCanBoost = false;

            Vector3 direction = Vector3.zero;

            if (playerType == PlayerType.Player)
                direction = InGameUIManager.instance.moveJoystick.InputDirection;
            else
            {
                if (aiController.currentState == aiController.attackState)
                    direction = aiController.moveVector;
                else
                    direction = aiController.moveVector * -1f;
            }

            if (direction == Vector3.zero)
            {
                direction = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f));
                Vector2 wallJumpVector = Quaternion.AngleAxis(GetAngle2DFloat(direction), Vector3.forward) * Vector3.right;
                rb.AddForce(wallJumpVector * boostSpeed, ForceMode2D.Impulse);
            }

            else
            {
                Vector2 wallJumpVector = Quaternion.AngleAxis(GetAngle2DFloat(direction), Vector3.forward) * Vector3.right;
                rb.AddForce(wallJumpVector * boostSpeed, ForceMode2D.Impulse);
            }

            // Costs 5% of mass, rounded toward zero: mass 150 loses 7.
            EatFood(-(int)(currentMass * 0.05f));

            // One size step right away, so the trail width below uses the size after the cost is
            // paid.
            CheckPlayerSize();

            thisTrailRenderer.startWidth = characterTransform.localScale.x * 8f;
            thisTrailRenderer.enabled = true;
            // The trail stays visible for three times its own lifetime.
            Invoke("DisableTrail", thisTrailRenderer.time * 3);
        }
    }

    /// <summary>
    /// Reuses the single myBomb object: it tags the bomb with its owner, moves it under the shared
    /// bombs parent and activates it, then starts a 5 second cooldown.
    /// </summary>
    public void ThrowBomb()
    {
        if(isCanThrowBomb && currentCharacterType == CharacterType.Circle)
        {
            myBomb.player = this;
            myBomb.transform.SetParent(GameManager.instance.bombsParent);
            myBomb.gameObject.SetActive(true);

            bombCount--;

            isCanThrowBomb = false;
            bombTimer = 5f;
        }
    }

    /// <summary>
    /// 100 plus 0.02 times the mass (capped at maxMass), cut to an integer; mass 1000 gives 120.
    /// </summary>
    void CheckBoostSpeed()
    {
        if (currentMass >= maxMass)
        {
            boostSpeed = (int)(100f + maxMass * 0.06f - maxMass * 0.04f);
        }

        else
        {
            boostSpeed = (int)(100f + currentMass * 0.06f - currentMass * 0.04f);
        }
    }

    /// <summary>
    /// Raises and enlarges the name label as mass grows, with the mass capped at maxMass. Casting
    /// to int moves the label in whole units. Example for a Circle with mass 500: y = int(10.0) =
    /// 10 and font size = int(30) = 30.
    /// </summary>
    void CheckInfoCanvas()
    {
        float calculateMass = 0f;
        if (currentMass > maxMass)
            calculateMass = maxMass;
        else
            calculateMass = currentMass;

        Vector2 mTemporaryPosition = nickNameTextMesh.transform.localPosition;
        if (currentCharacterType == CharacterType.Circle)
            mTemporaryPosition.y = (int)(4.5f + calculateMass * 0.011f);
        else
            mTemporaryPosition.y = (int)(4.5f + calculateMass * 0.012f);
        nickNameTextMesh.transform.localPosition = mTemporaryPosition;
        nickNameTextMesh.fontSize = (int)(15f + calculateMass * 0.03f);
    }

    void CheckCrown()
    {
        if (isFirst && currentCharacterType == CharacterType.Circle)
            crownRenderer.gameObject.SetActive(true);
        else
            crownRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// The boost and bomb cooldowns only run in Circle form; the ghost timers only run in Ghost
    /// form.
    /// </summary>
    void CheckCharacterType()
    {
        switch (currentCharacterType)
        {
            case PlayerController.CharacterType.Circle:
                CheckEyePosition();

                if(!isCanBoost)
                    CheckBoostTimer();

                if (!isCanThrowBomb)
                    CheckBombTimer();
                break;

            case PlayerController.CharacterType.Ghost:
                CheckGhostTimer();
                break;
        }
    }

    void CheckPlayerType()
    {
        switch (playerType)
        {
            // Only the human player counts survival time and controls the camera zoom.
            case PlayerType.Player:
                timeAlive += Time.deltaTime;
                CheckCameraSize();
                break;

            // AI blobs run their state machine from here, once per frame.
            case PlayerType.AI:

                if (aiController.currentState != null)
                    aiController.currentState.UpdateState();

                aiController.CheckTimer();

                break;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Block"))
        {
            if(playerType == PlayerType.AI)
            {
                // A patrolling AI that hits a wall reverses its wandering direction.
                if(aiController.currentState == aiController.patrolState)
                    aiController.patrolState.randomMovementVector *= -1;
            }
        }
    }

    /// <summary>
    /// Both blobs get this callback on every physics step while touching. The playerIndex test lets
    /// only the one with the higher index report, so GameManager sees each pair once per step;
    /// blobs with the same index never report. Two ghosts ignore each other, and in Teams and Tag
    /// mode only blobs of different colors count.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            var otherPlayer = collision.gameObject.GetComponent<PlayerController>();

            if(currentCharacterType != CharacterType.Ghost || otherPlayer.currentCharacterType != CharacterType.Ghost)
            {
                switch (GameManager.instance.currentGameMode)
                {
                    case GameManager.GameMode.FFA:

                        if (otherPlayer.playerIndex < playerIndex)
                            GameManager.instance.CollisionBetweenPlayers(this, otherPlayer);

                        break;

                    case GameManager.GameMode.Teams:

                        if (otherPlayer.currentTeamModeColor != currentTeamModeColor)
                        {
                            if (otherPlayer.playerIndex < playerIndex)
                                GameManager.instance.CollisionBetweenPlayers(this, otherPlayer);
                        }

                        break;

                    case GameManager.GameMode.Tag:

                        if (otherPlayer.currentTagModeColor != currentTagModeColor)
                        {
                            if (otherPlayer.playerIndex < playerIndex)
                                GameManager.instance.CollisionBetweenPlayers(this, otherPlayer);
                        }

                        break;
                }
            }
        } 
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Food") && currentCharacterType == CharacterType.Circle)
        {
            // Ordinary food goes back to the pool of inactive foods for reuse; MegaFood below is
            // only deactivated.
            collider.gameObject.SetActive(false);
            FarmManager.instance.inActiveFoods.Add(collider.gameObject);
            EatFood(1);
        }

        if (collider.gameObject.CompareTag("MegaFood") && currentCharacterType == CharacterType.Circle)
        {
            collider.gameObject.SetActive(false);
            EatFood(250);
        }

        // The pickup is used up even by a blob that is already a ghost, but only a Circle changes
        // form.
        if (collider.gameObject.CompareTag("GhostBonus") && !isHaveShield)
        {
            collider.gameObject.SetActive(false);
            if (currentCharacterType == CharacterType.Circle)
                ChangeCharacterType(PlayerController.CharacterType.Ghost);
        }

        // Bombs only affect ghosts. In FFA any other bomb slows them; in Teams and Tag only a bomb
        // whose owner has a different color does, for 3.5 seconds.
        if (collider.gameObject.CompareTag("Bomb") && currentCharacterType == CharacterType.Ghost && bombCollider != collider)
        {
            var mBombPlayer = collider.gameObject.GetComponent<Bomb>().player;
            bool isBombEnemy = false;

            switch (GameManager.instance.currentGameMode)
            {
                case GameManager.GameMode.FFA:
                    isBombEnemy = true;
                    break;
                case GameManager.GameMode.Teams:
                    if(mBombPlayer.currentTeamModeColor != currentTeamModeColor)
                        isBombEnemy = true;
                    break;
                case GameManager.GameMode.Tag:
                    if(mBombPlayer.currentTagModeColor != currentTagModeColor)
                        isBombEnemy = true;
                    break;
            }

            if (isBombEnemy)
            {
                isSlowMove = true;
                slowMoveTimer = 3.5f;
            }
        }

        if (collider.gameObject.CompareTag("Portal") && !inPortal)
            StartCoroutine(EnterPortal());
    }

    /// <summary>
    /// Called for each life, including every AI respawn. It keeps picking random points at least 4
    /// units inside the area until no player-layer collider is within 40 units, then resets
    /// position, state, colors, name and shield.
    /// </summary>
    public void Initialize()
    {
        while (true)
        {
            Vector2 warpingPosition = new Vector2(Random.Range(GameManager.instance.areaRangeX[0] + 4, GameManager.instance.areaRangeX[1] - 4), Random.Range(GameManager.instance.areaRangeY[0] + 4, GameManager.instance.areaRangeY[1] - 4));

            var mOverlapPlayers = Physics2D.OverlapCircleAll(warpingPosition, 40f, GameManager.instance.playerLayerMask.value);
            if (mOverlapPlayers.Length <= 0)
            {
                transform.position = warpingPosition;
                break;
            }
        }

        newRotation = characterTransform.rotation;

        characterTransform.localScale = defaultPlayerSize;

        isHaveShield = true;
        isDeath = false;
        isGhostEndAnim = false;
        isCanBoost = true;
        isCanThrowBomb = true;
        isSlowMove = false;
        inPortal = false;
        isFirst = false;

        bombCount = 2;

        totalKill = 0;

        timeAlive = 0f;
        absorbTimer = 0f;
        boostTimer = 0f;
        bombTimer = 0f;

        startEyeYPosition = 2.6f;

        currentMass = minMass;

        var eyeColor = eyeRenderer.color;
        eyeColor.a = 1f;
        eyeRenderer.color = eyeColor;

        newMouthScale = Vector2.one;

        thisTrailRenderer.enabled = false;

        CheckInfo();
        // Called after the mass reset so that the Circle form recomputes speed and label for the
        // starting mass.
        ChangeCharacterType(PlayerController.CharacterType.Circle);

        switch (GameManager.instance.currentGameMode)
        {
            case GameManager.GameMode.FFA:

                if (playerType == PlayerController.PlayerType.Player)
                {
                    // The human player's FFA body color is read from PlayerPrefsX, under a key
                    // made from the eye sprite name followed by "Color".
                    string myEyeName = eyeRenderer.sprite.name + "Color";
                    Color myEyeColor = PlayerPrefsX.GetColor(myEyeName);
                    playerBodyRenderer.color = myEyeColor;
                }
            
                else if (playerType == PlayerController.PlayerType.AI)
                {
                    playerBodyRenderer.color = GameManager.instance.inGameObjectColors[Random.Range(0, GameManager.instance.inGameObjectColors.Length)];
                    GameManager.instance.SetRandomAiInfo(this, GameManager.instance.GetFirstPlayerScore());
                }

                currentColor = playerBodyRenderer.color;

                break;

            case GameManager.GameMode.Teams:

                if (currentTeamModeColor == TeamModeColor.Blue)
                    playerBodyRenderer.color = GameManager.instance.teamModeBlueColor;
                else
                    playerBodyRenderer.color = GameManager.instance.teamModeRedColor;

                currentColor = playerBodyRenderer.color;

                if (playerType == PlayerType.AI)
                    GameManager.instance.SetRandomAiInfo(this, GameManager.instance.GetFirstPlayerScore());

                break;

            case GameManager.GameMode.Tag:

                currentTagModeColor = temporaryTagModeColor;

                switch (currentTagModeColor)
                {
                    case TagModeColor.Blue:
                        playerBodyRenderer.color = GameManager.instance.tagModeBlueColor;
                        break;

                    case TagModeColor.Red:
                        playerBodyRenderer.color = GameManager.instance.tagModeRedColor;
                        break;

                    case TagModeColor.Green:
                        playerBodyRenderer.color = GameManager.instance.tagModeGreenColor;
                        break;

                    case TagModeColor.Purple:
                        playerBodyRenderer.color = GameManager.instance.tagModePurpleColor;
                        break;
                }

                currentColor = playerBodyRenderer.color;

                if (playerType == PlayerType.AI)
                    GameManager.instance.SetRandomAiInfo(this, 1500);

                break;
        }

        float shieldTime = 0f;
        switch (playerType)
        {
            case PlayerType.Player:

                name = MenuUIManager.instance.nameInputField.text;
                nickNameTextMesh.gameObject.SetActive(true);
                nickNameTextMesh.text = name;
                shieldTime = 1.5f;
                rotationSpeed = 8f;

                break;

            case PlayerType.AI:
                nickNameTextMesh.gameObject.SetActive(true);
                nickNameTextMesh.text = name;
                aiController.Initialize();
                shieldTime = 0.2f;
                // Drops any pending respawn, so a scheduled AiSpawnAgain does not run Initialize a
                // second time.
                CancelInvoke("AiSpawnAgain");
                break;
        }

        // The blink loop and the timed ShieldOff together give a 1.5 second shield to the player
        // and 0.2 seconds to an AI.
        StartCoroutine(ShieldAnimation());
        Invoke("ShieldOff", shieldTime);

        nickNameTextMesh.color = currentColor;

        thisTrailRenderer.startColor = currentColor;
        thisTrailRenderer.endColor = currentColor;
    }
}
