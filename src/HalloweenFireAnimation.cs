/*
 * Drives a rising lava object. It cycles sprites on all child SpriteRenderers, moves the parent
 * transform upward toward an end height found by scanning the world, and kills the player once the
 * lava is more than 0.15 above them. Init, run from Start, computes the end position. Movement
 * starts only after StartMovement, following an optional wait, with speed ramping up over
 * accelerationTime. The rise ends at the end height or through ForceStop, and both paths stop the
 * event music. The lava audio volume follows the player's distance every frame.
 */
using System.Collections;
using UnityEngine;

public class HalloweenFireAnimation : MonoBehaviour
{
    private Transform myTransform;
    private Transform parentTransform;

    /// <summary>
    /// Filled in Awake from this object and its children. Every renderer shows the same frame.
    /// </summary>
    private SpriteRenderer[] spriteRenderers;
    public Sprite[] sprites;

    private bool isPlaying;
    private float timer;
    private int frameIndex;

    private bool isMoving;
    private Vector3 startPosition;
    private Vector3 endPosition;

    private float moveSpeed;

    private float acceleration;
    private float accelerationTime;
    private float timeSinceStart;

    public AudioSource lavaAudioSource;
    public float animationSpeed = 1.0f;

    private float maxLavaDistanceFromPlayerBeforeKill = 0.15f;

    private float wantedLavaAudioVolume;
    private bool isLavaAudioVolumeInitDone;
    private float lavaAudioVolumeInitLerpValue;
    private float lavaAudioInitVolumeLerpSpeed = 1.0f;

    void Awake()
    {
        myTransform = transform;
        parentTransform = myTransform.parent;
        spriteRenderers = myTransform.GetComponentsInChildren<SpriteRenderer>();
    }

    void Start()
    {
        Init();
    }

    void Update()
    {
        if(isPlaying == true)
        {
            // animationSpeed is in frames per second, e.g. 8 gives 8 frames/s. The modulo drops
            // whole seconds, so at most one frame advances per Update.
            timer += Time.deltaTime * animationSpeed;

            if(timer >= 1.0f)
            {
                timer = timer % 1.0f;
                frameIndex += 1;

                if(frameIndex >= sprites.Length)
                {
                    frameIndex = 0;
                }

                for(int i = 0; i < spriteRenderers.Length; i++)
                {
                    spriteRenderers[i].sprite = sprites[frameIndex];
                }
            }
        }

        if(isMoving == true)
        {
            // Accelerate
            float tempMoveSpeed = moveSpeed;

            // During the ramp, speed equals timeSinceStart times acceleration, growing linearly
            // from 0. After accelerationTime it switches to moveSpeed. An accelerationTime of 0
            // skips the ramp.
            if(timeSinceStart < accelerationTime && accelerationTime != 0.0f)
            {
                timeSinceStart += Time.deltaTime;
                tempMoveSpeed = timeSinceStart * acceleration;
            }

            // Translate defaults to the parent's own local space.
            parentTransform.Translate(Vector3.up * tempMoveSpeed * Time.deltaTime);

            if(ControllerHelper.worldController.player != null)
            {
                // Fires when the lava's y exceeds the player's y by more than 0.15. The
                // IsPlayerDead check keeps it from repeating for an already dead player.
                if(parentTransform.position.y - ControllerHelper.worldController.player.GetTransform().position.y > maxLavaDistanceFromPlayerBeforeKill && ControllerHelper.worldController.player.IsPlayerDead() == false)
                {
                    ControllerHelper.worldController.player.KillPlayer(World.BlockType.None);

                    // TEMP DATA COLLECTION
                    OutgoingMessages.SendDeathByColliderMessage(JalvovikTime.Get(), ControllerHelper.worldController.player.currentPlayerMapPoint);
                }
            }

            // Ends within 0.03 of the target or after passing it, then snaps exactly to
            // endPosition.
            if(Mathf.Abs(endPosition.y - parentTransform.position.y) < 0.03f || endPosition.y < parentTransform.position.y)
            {
                isMoving = false;
                parentTransform.position = endPosition;

                StopEventMusic();
            }
        }

        // Runs every frame, whether or not the lava is moving or animating.
        UpdateAudio();
    }

    private void Init()
    {
        startPosition = parentTransform.position;

        // Get the ground
        int wantedY = ControllerHelper.worldController.world.worldSizeY;

        // Scans column 0 upward from row 40 for the first cell with neither a block nor a
        // background. If none is found, wantedY stays worldSizeY.
        for(int y = 40; y < ControllerHelper.worldController.world.worldSizeY; y++)
        {
            if(ControllerHelper.worldController.world.GetBlockType(0, y) == World.BlockType.None && ControllerHelper.worldController.world.GetBlockBackgroundType(0, y) == World.BlockBackgroundType.None)
            {
                wantedY = y;
                break;
            }
        }

        // Example: the first empty row is 60, so wantedY becomes 50. With tileSizeY 1,
        // endPosition.y is 49.5.
        wantedY -= 10;

        endPosition = startPosition;
        endPosition.y = wantedY * ConfigData.tileSizeY - ConfigData.tileSizeY * 0.5f;

        // More than one sprite animates, and exactly one is set as a still image. With none, the
        // renderers are left as they are and isPlaying stays false.
        if(sprites.Length > 1)
        {
            isPlaying = true;
            timer = 0.0f;
            frameIndex = 0;

            for(int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].sprite = sprites[frameIndex];
            }
        }
        else if(sprites.Length == 1)
        {
            for(int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].sprite = sprites[0];
            }
        }
    }

    public void UpdateAudio()
    {
        if(lavaAudioSource != null && ControllerHelper.worldController != null && ControllerHelper.worldController.player != null)
        {
            // Volume is the configured lava volume times sfx volume times a distance factor. The
            // distance is how far the player is above the lava, and 0 when the player is level
            // with or below it.
            wantedLavaAudioVolume = ControllerHelper.audioManager.halloweenLavaVolume * ConfigData.sfxVolume * Functions.GetFakeLava3DVolumeFactorByDistance(ControllerHelper.worldController.player.currentPlayerPosition.y > parentTransform.position.y ? ControllerHelper.worldController.player.currentPlayerPosition.y - parentTransform.position.y : 0.0f);

            // At first the volume ramps from 0 at 1 per second, and Mathf.Lerp clamps past 1.
            // After that it follows the wanted volume directly.
            if(isLavaAudioVolumeInitDone == true)
            {
                lavaAudioSource.volume = wantedLavaAudioVolume;
            }
            else
            {
                lavaAudioVolumeInitLerpValue += Time.deltaTime * lavaAudioInitVolumeLerpSpeed;
                lavaAudioSource.volume = Mathf.Lerp(0.0f, wantedLavaAudioVolume, lavaAudioVolumeInitLerpValue);

                if(lavaAudioVolumeInitLerpValue >= 1.0f)
                {
                    isLavaAudioVolumeInitDone = true;
                }
            }
        }
    }

    public void ForceStop()
    {
        isMoving = false;
        parentTransform.position = endPosition;

        StopEventMusic();
    }

    private void StopEventMusic()
    {
        // Stops the event music only when a music index above 0 is configured for the
        // HalloweenTower event.
        if(ConfigData.GetMusicIndexFromWorldRandomEventType(WorldRandomEventType.HalloweenTower) > 0)
        {
            ControllerHelper.audioManager.StopEventMusic();
        }
    }

    //  This is used only for the first level, for the player to see the lava moving, when the timer starts...
    public void StartMovement(float initialWaitInSeconds, float movementSpeed, float entranceAvgSpeed, float accelerationTime)
    {
        StartCoroutine(WaitAndStartMovement(initialWaitInSeconds, movementSpeed, entranceAvgSpeed, accelerationTime));
    }

    /// <summary>
    /// Has an effect only when run through StartCoroutine. Calling it directly just creates the
    /// iterator.
    /// </summary>
    public IEnumerator WaitAndStartMovement(float initialWaitInSeconds, float movementSpeed, float entranceAvgSpeed, float accelerationTime)
    {
        moveSpeed = movementSpeed;
        this.accelerationTime = accelerationTime;

        // Acceleration
        float distance = entranceAvgSpeed * accelerationTime;
        // With distance = entranceAvgSpeed × t, acceleration reduces to 2 × entranceAvgSpeed / t.
        // Example: avg 0.5 over 2 s gives distance 1 and acceleration 0.5, so speed reaches 1.0 at
        // 2 s. With accelerationTime 0 the result is NaN, but Update skips the ramp in that case.
        acceleration = (2.0f * distance) / (accelerationTime * accelerationTime); // Using this formula from physics: distance = speed * time + acceleration * time * time / 2.0f

        if(initialWaitInSeconds > 0.0f)
        {
            yield return new WaitForSeconds(initialWaitInSeconds);
        }

        // The ramp clock resets only after the wait, so acceleration starts at the moment movement
        // starts.
        isMoving = true;
        timeSinceStart = 0.0f;
    }
}
