/*
 * Moves the bird by hand every frame while its Rigidbody2D stays kinematic. Velocities are tuned
 * per 0.02 s step, with custom gravity and a horizontal speed that a wind tunnel slows down.
 * Trigger contacts bounce the bird off walls, kill it on spikes and forward tickets to main. Every
 * frame, SwitchSprites picks the character, booster and particle visuals from the animator's
 * current state and PlayerProfile.currentCharacter. The bird starts dead, so ResetBird must run
 * before Update will move it.
 */
using System;
using UnityEngine;
using TALNETRO;

namespace GustyGrove {
public class birdController : MonoBehaviour
{
    private enum SpriteState {
        None,
        Regular,
        Jump,
        Loss,
    }

    main m;

    /// <summary>
    /// Set from outside this class; while true, Update slows the horizontal speed toward zero
    /// instead of restoring it.
    /// </summary>
    public bool inWindTunnel;

    public Sprite[] jumps;
    public Sprite[] idles;
    public Sprite[] loss;
    public Sprite[] defaultBoosters;
    public Sprite booster1;
    public Sprite booster2;
    public Sprite booster3;
    public Sprite lossBooster1;
    public Sprite lossBooster2;
    public Sprite lossBooster3;
    public Material[] charMats;

    public ParticleSystem bubbles;
    Material[] particleMats;

    public SpriteRenderer characterSprite;
    public SpriteRenderer gameBoosterSprite;
    public SpriteRenderer lossBoosterSprite;
    public Animator character;
    Animator jetpack;

    Sprite[] jumpSprites;
    Sprite[] idleSprites;
    Sprite[] lossSprites;
    Sprite[] defaultPackSprites;
    Sprite[] gameBoosters;
    Sprite[] lossBoosters;

    Renderer _particleRenderer;
    Rigidbody2D _rigidbody2D;

    /// <summary>
    /// Velocities are in units per 0.02 s, because Update scales them by deltaTime / 0.02; maxX
    /// 0.15 therefore means 7.5 units per second.
    /// </summary>
    float maxX = 0.15f;
    float yVelocity;
    float xVelocity;
    float jumpAmount = 0.25f;
    float dropRate = 0.015f;
    /// <summary>
    /// Starts true, so Update does nothing until ResetBird clears it.
    /// </summary>
    bool dead = true;

    /// <summary>
    /// Until the first input, the bird only bobs in place with no horizontal speed.
    /// </summary>
    bool firstHop = false;

    Vector3 initScale;

    void Awake() {
        m = Camera.main.GetComponent<main>();
        initScale = transform.localScale;

        jumpSprites = new Sprite[jumps.Length];
        idleSprites = new Sprite[idles.Length];
        lossSprites = new Sprite[loss.Length];
        defaultPackSprites = new Sprite[defaultBoosters.Length];
        gameBoosters = new Sprite[3];
        lossBoosters = new Sprite[3];
        particleMats = new Material[charMats.Length];

        // These fields refer to the inspector arrays themselves and are indexed by
        // (int)PlayerProfile.currentCharacter, so they need an entry for every character used.
        jumpSprites = jumps;
        idleSprites = idles;
        lossSprites = loss;
        defaultPackSprites = defaultBoosters;
        gameBoosters[0] = booster1;
        gameBoosters[1] = booster2;
        gameBoosters[2] = booster3;
        lossBoosters[0] = lossBooster1;
        lossBoosters[1] = lossBooster2;
        lossBoosters[2] = lossBooster3;

        particleMats = charMats;

        _rigidbody2D = GetComponent<Rigidbody2D>(); 
        _particleRenderer = bubbles.GetComponent<Renderer>();
    }

    Sprite jumpSprite() {
        return jumpSprites[(int)PlayerProfile.currentCharacter];
    }

    Sprite idleSprite() {
        return idleSprites[(int)PlayerProfile.currentCharacter];
    }

    Sprite lossSprite() {
        return lossSprites[(int)PlayerProfile.currentCharacter];
    }

    /// <summary>
    /// The SUPER, MEGA and EPIC boosters map to indices 0, 1 and 2; with no manager, no booster or
    /// any other type, the character's own default pack is used.
    /// </summary>
    Sprite gameBooster() {
        if (BoosterManager.Instance != null && BoosterManager.Instance.ActiveBooster != null) {
            if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.SUPER) return gameBoosters[0];
            if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.MEGA) return gameBoosters[1];
            if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.EPIC) return gameBoosters[2];
        }
        return defaultPackSprites[(int)PlayerProfile.currentCharacter];
    }

    Sprite lossBooster() {
        if (BoosterManager.Instance != null && BoosterManager.Instance.ActiveBooster != null) {
            if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.SUPER) return lossBoosters[0];
            if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.MEGA) return lossBoosters[1];
            if (BoosterManager.Instance.ActiveBooster.Type == BoosterType.EPIC) return lossBoosters[2];
        }
        // null hides the loss booster renderer when no known booster is active.
        return null;
    }

    Material particleMaterial() {
        return particleMats[(int)PlayerProfile.currentCharacter];
    }

    public void HitSpike() {
        // The dead check makes the death run once per life, even though OnTriggerStay2D keeps
        // calling this method.
        if (dead) return;
        character.Play("loss");
        dead = true;
        m.BirdDied();
    }

    public void HitWall() {
        // Bounces only when moving toward the wall on the bird's side, so repeated stay contacts
        // cannot flip the direction back and forth.
        if (transform.position.x > 0f && xVelocity > 0 || transform.position.x < 0f && xVelocity < 0) {
            AudioManager.Play("GG Hit Wall");
            xVelocity = -xVelocity;
            // Mirrors the sprite to face the new direction.
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            m.BirdSwitchedDirections();
        }
    }

    public void HitTicket() {
        m.HitTicket();
    }

    public void ResetBird() {
        gameObject.transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        dead = false;
        // Starts moving upward with no horizontal speed, so the bird stays centred until the first
        // hop.
        yVelocity = 0.25f;
        firstHop = false;
        xVelocity = 0;
        character.Play("Up");
        _rigidbody2D.velocity = Vector3.zero;
        // Kinematic with zero gravity, so only the Translate calls in Update move the bird.
        _rigidbody2D.isKinematic = true;
        _rigidbody2D.gravityScale = 0f;
        transform.localScale = initScale;
        inWindTunnel = false;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Wall"))
        {
            HitWall();
        }
        if (other.gameObject.CompareTag("Spike"))
        {
            HitSpike();
        }
        if (other.gameObject.CompareTag("Ticket"))
        {
            HitTicket();
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Repeats the enter dispatch on every physics step while the bird overlaps, relying on the
        // guards inside HitWall and HitSpike.
        if (other.gameObject.CompareTag("Wall"))
        {
            HitWall();
        }
        if (other.gameObject.CompareTag("Spike"))
        {
            HitSpike();
        }
        if (other.gameObject.CompareTag("Ticket"))
        {
            HitTicket();
        }
    }

    void AddForceAndPhysics() {
        _rigidbody2D.isKinematic = false;
        // Pushes the bird away from its direction of travel and up: with xVelocity 0.15 the force
        // is (-15, 50) and the torque 1500.
        _rigidbody2D.AddForce(Vector3.right * xVelocity * -100 + Vector3.up * 50);
        _rigidbody2D.AddTorque(xVelocity * 10000);
        dead = true;
    }

    void SwitchSprites() {
        // Sprites are chosen by animator state name; in any state other than "Up", "idle" or
        // "loss", nothing changes.
        if (character.GetCurrentAnimatorStateInfo(0).IsName("Up")) {
            // Jump
            if (PlayerProfile.currentCharacter == CHARACTER.Doge) {
                // The booster offset differs for Doge in the jump and idle states.
                gameBoosterSprite.transform.localPosition = new Vector3(0.36f, 0f, 0f);
            } else {
                gameBoosterSprite.transform.localPosition = new Vector3(0.38f, -0.4f, 0f);
            }
            characterSprite.sprite = jumpSprite();
            gameBoosterSprite.sprite = gameBooster();
            lossBoosterSprite.sprite = null;
            _particleRenderer.material = particleMaterial();
        }
        else if (character.GetCurrentAnimatorStateInfo(0).IsName("idle")) {
            // Regular
            if (PlayerProfile.currentCharacter == CHARACTER.Doge) {
                gameBoosterSprite.transform.localPosition = new Vector3(0.36f, 0f, 0f);
            } else {
                gameBoosterSprite.transform.localPosition = new Vector3(0.38f, -0.4f, 0f);
            }
            characterSprite.sprite = idleSprite();
            gameBoosterSprite.sprite = gameBooster();
            lossBoosterSprite.sprite = null;
            _particleRenderer.material = particleMaterial();
        }
        else if (character.GetCurrentAnimatorStateInfo(0).IsName("loss")) {
            // Loss
            gameBoosterSprite.transform.localPosition = Vector3.zero;
            // In the loss state, the game booster is hidden and the loss booster shown instead.
            characterSprite.sprite = lossSprite();
            gameBoosterSprite.sprite = null;
            lossBoosterSprite.sprite = lossBooster();
            _particleRenderer.material = particleMaterial();
        }
    }

    void Update()
    {
        // Runs before the dead and pause checks, so the loss sprite still appears after death.
        SwitchSprites();
        
        if (dead) return;
        
        if (m.paused) return;

        if (!firstHop) {
            // Before the first hop, the bird auto-jumps whenever it falls below y = 0, which keeps
            // it bobbing around the start point.
            if ((transform.position.y < 0) && yVelocity < 0) {
                AudioManager.Play("GG Jump Short 1", SoundType.SFX, 0.8f);
                yVelocity = jumpAmount;
                character.Play("Up");
                bubbles.Play();
            }
        }

        if (m.IsEnter()) {
            // Tutorial step 0 ignores jump input.
            if (SceneManager.Instance.CheckTutorial() && SceneManager.Instance.tutorialStep == 0) return;
            if (!firstHop)
            {
                firstHop = true;
                // The first hop always starts the bird moving right at full speed.
                xVelocity = maxX;
            }
            AudioManager.Play("GG Jump Short 1", SoundType.SFX, 0.8f);
            yVelocity = jumpAmount;
            character.Play("Up");
            bubbles.Play();
        }
        
        // Gravity
        yVelocity -= dropRate * Time.deltaTime / 0.02f;
        // Gravity takes off 0.015 per 0.02 s, about 0.0125 in a 60 fps frame; the fall speed is
        // capped at -0.3.
        if (yVelocity < -0.3f) yVelocity = -0.3f;

        // Speed
        bool hitWall = false;
        if (inWindTunnel) {
            if (xVelocity < 0f) {
                xVelocity += 0.005f * Time.deltaTime / 0.02f;
                // The wind tunnel slows the bird by 0.005 per 0.02 s, but never below 0.006 in
                // magnitude, so the sign of its direction is kept.
                if (xVelocity > -0.006f) xVelocity = -0.006f;
                // If the next step would cross x = 0, the bird is stopped at the centre line
                // instead.
                if (transform.position.x + xVelocity < 0f) hitWall = true;
            } else if (xVelocity > 0f) {
                xVelocity -= 0.005f * Time.deltaTime / 0.02f;
                if (xVelocity < 0.006f) xVelocity = 0.006f;
                if (transform.position.x + xVelocity > 0f) hitWall = true;
            }
        } else if (Mathf.Abs(xVelocity) < maxX) {
            if (xVelocity < 0) {
                xVelocity -= 0.005f;
                if (xVelocity < -maxX) xVelocity = -maxX;
            } else if (xVelocity > 0) {
                xVelocity += 0.005f;
                if (xVelocity > maxX) xVelocity = maxX;
            }
        }

        // Scales the per-step velocities to this frame's length.
        if (!hitWall) transform.Translate((Vector3.up * yVelocity + Vector3.right * xVelocity) * Time.deltaTime / 0.02f);
        else {
            // Pins x at 0 and applies yVelocity without time scaling.
            transform.position = new Vector3(0, transform.position.y + yVelocity, transform.position.z);
        }
    }
}
}
