/*
 * Drives the player ship's visuals and collisions. Awake wires up the game and movement
 * controllers and looks up child sprites and particle systems by scene name. SetSprite and
 * SetParticleScale show only the sprite and trail picked by movement.characterNum.
 * UpdateExpPosition keeps a short history of positions, and Explode plays its burst at the
 * second-newest of them. On a trigger, an asteroid name kills the ship through the movement
 * controller, while a ticket queues a score event, plays one of two ticket bursts and is then
 * hidden.
 */
using UnityEngine;
using TALNETRO;

namespace GalacticGateways {
public class playerCube : MonoBehaviour
{
    gameMain gm;
    movementController movement;

    Transform explosionParticleHolder;
    /// <summary>
    /// Sized for 11 slots, but Awake fills only indices 0 to 4, from children named "0" to "4";
    /// Explode touches only those five.
    /// </summary>
    ParticleSystem[] explosionParticles = new ParticleSystem[11];
    ParticleSystem[] trailParticles = new ParticleSystem[11];
    /// <summary>
    /// Position history: index 0 is the newest sample, 1 the one before it and 2 the oldest;
    /// UpdateExpPosition shifts it and Explode reads index 1.
    /// </summary>
    Vector3[] explosionSpawnPos = new Vector3[3];
    SpriteRenderer childSprite;

    // Read from the movement controller, which ResetShip sets again for each run.
    bool alive { get { return movement.leftAlive && movement.rightAlive; } }

    AutoActiveParticle[] ticketExplosions = new AutoActiveParticle[2];

    GameObject[] characterSprites = new GameObject[11];

    void Awake() {
        gm = GameObject.Find("Main Camera").GetComponent<gameMain>();
        movement = GameObject.Find("Player").GetComponent<movementController>();

        // The trail is optional; without a "Particle Trail" child every trail slot stays null,
        // which SetSprite checks before playing.
        Transform pTrail = transform.Find("Particle Trail");
        if (pTrail != null) {
            for (int i = 0; i < 11; i++) {
                trailParticles[i] = pTrail.transform.Find("" + i).gameObject.GetComponent<ParticleSystem>();
            }
        }

        explosionParticleHolder = transform.Find("Explosion Particles");
        if (explosionParticleHolder != null) {
            for (int i = 0; i < explosionSpawnPos.Length; i++) {
                explosionSpawnPos[i] = explosionParticleHolder.position;
            }
            for (int i = 0; i < 5; i++) {
                explosionParticles[i] = explosionParticleHolder.transform.Find("" + i).gameObject.GetComponent<ParticleSystem>();   
            }
        }

        // Needs children named "0" to "10" under "Sprite"; the index of each is the character
        // number SetSprite uses.
        Transform spritePos = transform.Find("Sprite").transform;

        for (int i = 0; i < 11; i++) {
            characterSprites[i] = spritePos.Find(i + "").gameObject;
        }

        ticketExplosions[0] = GameObject.Find("TicketExplosion1").GetComponent<AutoActiveParticle>();
        ticketExplosions[1] = GameObject.Find("TicketExplosion2").GetComponent<AutoActiveParticle>();
    }

    /// <summary>
    /// movement.characterNum must lie within 0 to 10, since it indexes both the sprite and the trail
    /// arrays.
    /// </summary>
    public void SetSprite(bool showing, bool particles = false) {
        if (showing) {
            for (int i = 0; i < 11; i++) {
                if (i != movement.characterNum) characterSprites[i].SetActive(false);
            }
            characterSprites[movement.characterNum].SetActive(true);
        }
        else {
            for (int i = 0; i < 11; i++) {
                characterSprites[i].SetActive(false);
            }
        }
        // Play is called only when the trail is not already playing, so repeated calls do not
        // restart its emission.
        if (particles && trailParticles[movement.characterNum] != null) {
            if (!trailParticles[movement.characterNum].isPlaying) trailParticles[movement.characterNum].Play();
        }
    }

    /// <summary>
    /// Deactivates every trail but the current character's, then sets amt as that trail's start
    /// size, which applies to newly emitted particles.
    /// </summary>
    public void SetParticleScale(float amt) {
        for (int i = 0; i < trailParticles.Length; i++) {
            if (i == movement.characterNum) {
                trailParticles[i].gameObject.SetActive(true);
            } else {
                trailParticles[i].gameObject.SetActive(false);
            }
        }
        ParticleSystem.MainModule mod = trailParticles[movement.characterNum].main;
        mod.startSize = amt;
    }

    public void Explode() {
        AudioManager.Play("GG Explode");
        trailParticles[movement.characterNum].Stop();

        // Uses the sample one step behind the newest: after UpdateExpPosition runs at A, then B,
        // then C, the burst appears at B.
        explosionParticleHolder.position = explosionSpawnPos[1];
        // Stop and Clear come before Play, so a burst that is still running restarts from nothing.
        for (int j = 0; j < 5; j++) {
            explosionParticles[j].Stop();
            explosionParticles[j].Clear();
            explosionParticles[j].Play();
        }
    }

    /// <summary>
    /// Each call pushes the holder's current position in and drops the oldest.
    /// </summary>
    public void UpdateExpPosition() {
        explosionSpawnPos[2] = explosionSpawnPos[1];
        explosionSpawnPos[1] = explosionSpawnPos[0];
        explosionSpawnPos[0] = explosionParticleHolder.position;
    }

    private void OnTriggerEnter(Collider other) {
        // Ends the game if it collides with an obstacle
        if (other.GetComponent<Collider>().name == "Asteroid_Middle_Large" || other.GetComponent<Collider>().name == "Asteroid_Middle_Small" || other.GetComponent<Collider>().name == "Asteroid_Side_Large") {
            // The alive check makes KillShip run at most once, even when several asteroids overlap
            // the ship.
            if (alive) {
                movement.KillShip();
            }
        }

        // Adds valuables to the score when they're collected
        if (other.GetComponent<Collider>().name == "Ticket" && alive) {
            // The ticket's screen position is passed with the score event.
            Vector3 screenPos = gm.gameObject.GetComponent<Camera>().WorldToScreenPoint(other.transform.position);
            ScoreManager.Instance.QueueGameTickets("GalacticGateways-TicketEvent", screenPos, 0, GamePlayTracker.Instance.GamePlayID, GamePlayTracker.Instance.GamePlayTime, GamePlayTracker.Instance.CharacterID, log: true);
            // The second burst is used only while the first is still playing, so two tickets
            // collected close together each get their own effect.
            if (ticketExplosions[0].gameObject.GetComponent<ParticleSystem>().isPlaying) {
                ticketExplosions[1].transform.position = other.transform.position;
                ticketExplosions[1].ToggleParticle(true);
            }
            else {
                ticketExplosions[0].transform.position = other.transform.position;
                ticketExplosions[0].ToggleParticle(true);
            }
            // Deactivating the ticket turns off its collider, so it cannot trigger again.
            other.GetComponent<Collider>().gameObject.SetActive(false);
        }
    }
}
}
