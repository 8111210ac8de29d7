/*
 * Drives a ship sprite whose frames, tractor beam sprite and beam particle material are all chosen
 * by the current character in TALNETRO.PlayerProfile. Start caches the child renderers, hides the
 * beam and copies the eleven per-character arrays into one 11 by 5 table. SetMovementVariables
 * then shows the beam, sets which way the ship faces and picks a random frame.
 */
using UnityEngine;

public class alien : MonoBehaviour
{
    private SpriteRenderer shipFrame;
    private SpriteRenderer tractorBeam;
    private ParticleSystem tractorParticles;

    private bool goingLeft = true;

    public Sprite[] frendelFrames = new Sprite[5];
    public Sprite[] floraFrames = new Sprite[5];
    public Sprite[] boadyFrames = new Sprite[5];
    public Sprite[] georgeFrames = new Sprite[5];
    public Sprite[] ayceFrames = new Sprite[5];
    public Sprite[] lunaFrames = new Sprite[5];
    public Sprite[] popsFrames = new Sprite[5];
    public Sprite[] celesteFrames = new Sprite[5];
    public Sprite[] philFrames = new Sprite[5];
    public Sprite[] nolycFrames = new Sprite[5];
    public Sprite[] dogeFrames = new Sprite[5];
    Sprite[,] shipFrames = new Sprite[11,5];

    public Sprite[] tractorBeams = new Sprite[11];
    public Material[] tractorParticleMaterials = new Material[11];

    private Transform thrusterMark;
    // Start is called before the first frame update
    void Start()
    {
        shipFrame = transform.Find("ShipFrame").gameObject.GetComponent<SpriteRenderer>();
        tractorBeam = transform.Find("Tractor Beam").gameObject.GetComponent<SpriteRenderer>();
        tractorParticles = tractorBeam.transform.Find("Particle System").gameObject.GetComponent<ParticleSystem>();
        tractorBeam.gameObject.SetActive(false);

        // Each per-character array needs at least five sprites; the table row is the character and
        // the column is the frame.
        for(int i = 0; i < 5; i++)
        {
            //ship frames set
            shipFrames[0,i] = frendelFrames[i];
            shipFrames[1,i] = floraFrames[i];
            shipFrames[2,i] = boadyFrames[i];
            shipFrames[3,i] = georgeFrames[i];
            shipFrames[4,i] = ayceFrames[i];
            shipFrames[5,i] = lunaFrames[i];
            shipFrames[6,i] = popsFrames[i];
            shipFrames[7,i] = celesteFrames[i];
            shipFrames[8,i] = philFrames[i];
            shipFrames[9,i] = nolycFrames[i];
            shipFrames[10,i] = dogeFrames[i];
        }

        thrusterMark = transform.Find("ThrusterMark").transform;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void SetActiveFrame(int index)
    {
        // currentCharacter, cast to int, must be 0 to 10 because it indexes the table row, the
        // beam sprites and the materials; index must be 0 to 4.
        shipFrame.sprite = shipFrames[(int)TALNETRO.PlayerProfile.currentCharacter,index];
        tractorBeam.sprite = tractorBeams[(int)TALNETRO.PlayerProfile.currentCharacter];
        tractorParticles.GetComponent<Renderer>().material = tractorParticleMaterials[(int)TALNETRO.PlayerProfile.currentCharacter];
    }

    public void SetTractorTo(bool on)
    {
        // Only toggles visibility; the sprite and material stay as SetActiveFrame last set them.
        tractorBeam.gameObject.SetActive(on);
    }

    public void SetMovementVariables(bool left, float xTarget)
    {
        tractorBeam.gameObject.SetActive(true);
        goingLeft = left;
        if(goingLeft)
        {
            transform.localScale = new Vector3(1f,1f,1f);
        }
        else
        {
            // A negative x scale mirrors the ship and all its children when it is not going left.
            transform.localScale = new Vector3(-1f,1f,1f);
        }

        // Random.Range(0, 5) returns 0 to 4, matching the five frame columns.
        SetActiveFrame(Random.Range(0, 5));
    }

    public void SetToRandomFrame()
    {
        SetActiveFrame(Random.Range(0, 5));
    }

}
