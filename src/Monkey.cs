using System;
using UnityEngine;

[RequireComponent (typeof (Rigidbody2D))]
[RequireComponent (typeof (UISprite))]
public class Monkey : MonoBehaviour
{
    public enum MonkeySpeed { VerySlow, Slow, Average, Fast, VeryFast }
    public enum State { Climbing, Eating, Stunned, Dead, Quiet }

    private static int LAST_ID = -1;
    public static float MovementMultiplier = 1;

    public int id { get; private set; }
    public int FLIPBOOK_EATING_EVENT_FRAME { get; protected set; }
    public bool isDead { get { return health <= 0; } }

    public MonkeySpeed speed = MonkeySpeed.Average;
    public int health = 1;
    public float score = 1f;
    public float goalHeight = Mathf.Infinity;

    public event EventHandler<EventArgs> OnDeath;
    public event EventHandler<EventArgs> OnSpawn;
    public event EventHandler<EventArgs> OnGoalReached;
    public event EventHandler<EventArgs> OnStunBegin;
    public event EventHandler<EventArgs> OnStunEnd;

    public State state { get; protected set; }

    public GameObject climbingSoundPrefab;
    public GameObject fallingSoundPrefab;
    public GameObject stunnedSoundPrefab;
    public GameObject eatingSoundPrefab;
    public Flipbook climbingFlipbook;
    public Flipbook eatingFlipbook;
    public Flipbook fallingFlipbook;
    public Flipbook stunnedFlipbook;

    protected Flipbook _currentFlipbook;
    protected UISprite sprite;
    protected Rigidbody2D rigidbody2D;
    protected Collider2D collider2D;

    protected GameObject instancedSound;

    private bool eatingSoundLock = false;
    private bool lockMovement = false;
    private Flipbook addNewFlipbook = null;

    protected void Awake ()
    {
        id = LAST_ID = LAST_ID + 1;
    }

    protected void Start ()
    {
        sprite = GetComponent<UISprite> ();
        rigidbody2D = GetComponent<Rigidbody2D> ();
        collider2D = GetComponent<Collider2D> ();

        _currentFlipbook = Flipbook.Initialise (gameObject, climbingFlipbook);

        state = State.Climbing;
        PlaySound (climbingSoundPrefab);

        if (OnSpawn != null)
            OnSpawn (this, null);
    }

    protected void Update()
    {
        updateSetFlipbook();
        
        float velocity = SpeedConstant (speed);

        if (state == State.Climbing || state == State.Quiet) {
            float velocityScaled = velocity * MovementMultiplier;

            Vector3 position = transform.localPosition;

            if (!lockMovement)
                transform.localPosition = new Vector3 (position.x, position.y + velocityScaled * Time.deltaTime, position.z);

            // A quiet monkey that has already stopped at its goal does not reach it again.
            if (transform.localPosition.y >= goalHeight && !(state == State.Quiet && lockMovement))
                onHitGoalZone ();

            _currentFlipbook.timeScale = velocityScaled / velocity;
        } else {
            _currentFlipbook.timeScale = 1f;
        }

        switch (state) {
            case State.Stunned:
                if (_currentFlipbook.currentIndex + 1 >= _currentFlipbook.sprites.Length) {
                    onUnStun ();
                }
                break;
            case State.Eating:
                UpdateFlipbookEventListener ();
                break;
        }

        Flipbook.UpdateFlipbook (ref sprite, _currentFlipbook);
    }

    public void Quiet ()
    {
        state = State.Quiet;
        StopSound ();
    }
        
    private void UpdateFlipbookEventListener()
    {
        if (_currentFlipbook.currentIndex == FLIPBOOK_EATING_EVENT_FRAME) {
            if (!eatingSoundLock) {
                PlaySound (eatingSoundPrefab);
                eatingSoundLock = true;
            }
        } else {
            eatingSoundLock = false;
        }
    }

    protected float SpeedConstant(MonkeySpeed speed)
    {
        switch (speed) {
        case MonkeySpeed.VerySlow:
            return 100f;
        case MonkeySpeed.Slow:
            return 140f;
        case MonkeySpeed.Average:
            return 180f;
        case MonkeySpeed.Fast:
            return 220f;
        case MonkeySpeed.VeryFast:
            return 260f;
        default:
            return 0f;
        }
    }

    protected void OnDestroy ()
    {
        if (state != Monkey.State.Dead) {
            state = State.Dead;
        }
    }

    protected void onHitGoalZone ()
    {
        if (OnGoalReached != null) {
            OnGoalReached (this, null);
        }
            
        if (state == State.Climbing) {
            state = State.Eating;
        } else if (state == State.Quiet) {
            rigidbody2D.isKinematic = true;
        }

        lockMovement = true;

        SetFlipbook (eatingFlipbook);
        StopSound ();
    }

    protected void onUnStun ()
    {
        state = State.Climbing;
        SetFlipbook (climbingFlipbook);

        if (state == State.Climbing) {
            PlaySound (climbingSoundPrefab);
        }

        if (OnStunEnd != null) {
            OnStunEnd (this, null);
        }
    }

    protected void OnTriggerEnter2D (Collider2D coll)
    {
        bool isCoconut = coll.gameObject.GetComponent<Coconut> () != null;

        if (!isCoconut || !coll.isTrigger)
            return;

        float collCenterX = coll.bounds.center.x;
        float thisCenterX = GetComponent<Collider2D> ().bounds.center.x;

        float direction = Mathf.Sign (thisCenterX - collCenterX);

        coll.isTrigger = false;

        Rigidbody2D coco = coll.GetComponent<Rigidbody2D> ();
        if (coco != null) {
            float forceNum = UnityEngine.Random.Range(2f, 3f) * -direction;

            coco.AddForce (new Vector2 (forceNum, 0), ForceMode2D.Impulse);
        }

        health--;

        if (health <= 0) {
            Kill (coll);
        } else {
            if (stunnedFlipbook != null) {
                Stun (null);
            }
        }
    }

    public void Kill (Collider2D killer)
    {
        if (killer != null) {
            float killerCenter = killer.bounds.center.x;
            float thisCenter = GetComponent<Collider2D> ().bounds.center.x;

            float direction = Mathf.Sign (thisCenter - killerCenter);

            rigidbody2D.AddForce (new Vector2 (0.5f * direction, 0), ForceMode2D.Impulse);
        }

        collider2D.isTrigger = true;
        rigidbody2D.gravityScale = 1f;
        SetFlipbook (fallingFlipbook);
        health = -1;

        Destroy (instancedSound);

        if (state != State.Dead) {
            PlaySound (fallingSoundPrefab);

            if (stunnedSoundPrefab != null) {
                GameObject stunnedSound = Instantiate (stunnedSoundPrefab);
                stunnedSound.transform.SetParent (this.transform);
            }

            if (OnDeath != null)
                OnDeath (this, null);

            state = State.Dead;
        }
    }
    
    public void Stun (GameObject killer)
    {
        state = State.Stunned;
        SetFlipbook (stunnedFlipbook);
        StopSound ();
        PlaySound (stunnedSoundPrefab);
        
        if (OnStunBegin != null) {
            OnStunBegin (this, null);
        }
    }
    
    protected void SetFlipbook (Flipbook flipbook)
    {
        Destroy (_currentFlipbook);
        this.addNewFlipbook = flipbook;
    }

    private void updateSetFlipbook ()
    {
        if (this.addNewFlipbook != null) {
			this._currentFlipbook = Flipbook.Initialise (this.gameObject, this.addNewFlipbook);
            this.addNewFlipbook = null;
        }
    }

    private void PlaySound (GameObject soundPrefab)
    {
        if (instancedSound != null) {
            Destroy (instancedSound);
        }

        if (state == State.Quiet) {
            StopSound ();
            return;
        }

        instancedSound = Instantiate (soundPrefab);
        instancedSound.transform.SetParent (transform);
    }

    private void StopSound ()
    {
        Destroy (instancedSound);
    }
}
