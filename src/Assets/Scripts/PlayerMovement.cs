/*
 * Controls the player: jumps with coyote time and a double jump, a timed dash, swimming, dash-pad
 * rides, death and respawn. Each frame Update picks a mode: frozen, dying, riding a pad, swimming
 * or ground movement. FixedUpdate then applies horizontal force, speed caps and wind unless a
 * dash, pad ride or water is active. The timers _dashTime, _dashCooldown and _coyoteTime are
 * shared by both loops, and overlap-circle probes on layer masks detect ground, walls, hazards,
 * water and pads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public static PlayerMovement Instance;

    [SerializeField] private float speed = 8f;
    [SerializeField] private float jumpForce = 30f;
    [SerializeField] private float gravity = 10f;
    
    private bool _doubleJump;
    private float _dashCooldown;
    private float _dashTime;
    private float _coyoteTime;

    private TrailRenderer _trail;
    private bool _startedDeathSequence;
    private bool _isDashering;
    private float _dashSpeed = 10f;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private LayerMask deathLayer;
    [SerializeField] private LayerMask dasher;
    [SerializeField] private LayerMask water;
    
    private float _waterMultiplier = 0.005f;

    /// <summary>
    /// Collectables picked up since the last checkpoint; on death each one is reset to uncollected
    /// and the list is emptied.
    /// </summary>
    [HideInInspector] public List<Collectable> collectedAfterCheck = new List<Collectable>();
    [HideInInspector] public List<Collectable> collectedBeforeCheck = new List<Collectable>();
    /// <summary>
    /// Every death position, read by DrawDeaths when the level ends.
    /// </summary>
    [HideInInspector] public List<Vector2> deathPositions = new List<Vector2>();

    public Rigidbody2D _rigidbody2D { get; private set; }
    public Vector2 checkpoint;

    [HideInInspector]
    public bool freezeMovement;
    
    private int _horizontalInput;
    private bool _isJumpPressed;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        _trail = GetComponent<TrailRenderer>();

        _rigidbody2D.gravityScale = gravity;
        _trail.emitting = false;
        
        // The respawn point starts where the player stands. Start runs after Awake, so a position
        // restored by LevelLoader's Awake becomes the first checkpoint.
        checkpoint = transform.position;
    }

    private void Update()
    {
        // This runs every frame while frozen, holding the body still with simulation off until
        // EnableMovement is called.
        if (freezeMovement)
        {
            _rigidbody2D.velocity = Vector2.zero;
            _rigidbody2D.simulated = false;
            return;
        }
        
        // While the death coroutine runs, input and checks are skipped.
        if (_startedDeathSequence) return;
        
        // A pad triggers only during a dash. The ride keeps the current direction at the pad's
        // speed, with gravity off.
        if (IsInDasher())
        {
            print("Dashing");
            
            _trail.emitting = true;
            _isDashering = true;
            _rigidbody2D.gravityScale = 0;
            _dashTime = 0;
            _dashCooldown = 0;
            _rigidbody2D.velocity = _rigidbody2D.velocity.normalized * _dashSpeed;
        }

        // A pad ride lasts until the body is within 0.6 units of ground geometry; until then
        // Update stops here and FixedUpdate skips its steering.
        if (_isDashering)
        {
            if (TouchingWall())
            {
                _trail.emitting = false;
                _isDashering = false;
            }

            return;
        }

        // Dying resets collectables taken since the checkpoint, logs the position and starts
        // OnDead, whose first part runs at once and turns simulation off.
        if (IsDead())
        {
            foreach (var collectable in collectedAfterCheck)
            {
                collectable.SetCollected(false);
            }
            
            collectedAfterCheck.Clear();

            _rigidbody2D.velocity = Vector2.zero;
            deathPositions.Add(transform.position);
            
            StartCoroutine(OnDead());
        }

        if (IsGrounded())
        {
            // Coyote time...
            _coyoteTime = 0.5f;
        }
        else
        {
            // Counts down while airborne, so a jump is still allowed for up to 0.5 s after leaving
            // ground.
            _coyoteTime -= Time.deltaTime;
        }

        if (!IsInWater())
        {
            GroundMovement();
            return;
        }

        WaterMovement();
    }

    private void WaterMovement()
    {
        // Water has no gravity and uses a constant sink of 0.05 per frame instead.
        _rigidbody2D.gravityScale = 0;

        if (_dashTime > 0)
        {
            _trail.emitting = true;
            _dashTime -= Time.deltaTime;
            
            _dashTime -= Time.deltaTime;
            
            return;
        }

        _trail.emitting = false;

        _horizontalInput = (int) Input.GetAxisRaw("Horizontal");
        var verticalInput = (int) Input.GetAxisRaw("Vertical");

        // Accelerates by 0.15 per frame toward the input, capped at speed; without input the
        // velocity loses a quarter each frame.
        if (_horizontalInput != 0)
        {
            _rigidbody2D.velocity = new Vector2(
                Mathf.Clamp(_rigidbody2D.velocity.x + _horizontalInput * 0.15f, -speed, speed)
                , _rigidbody2D.velocity.y);
        }
        else
        {
            _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x * 0.75f, _rigidbody2D.velocity.y);
        }
        
        if (verticalInput != 0)
        {
            _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x,
                Mathf.Clamp(_rigidbody2D.velocity.y + verticalInput * 0.2f, -speed, speed));
        }
        else
        {
            _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x, _rigidbody2D.velocity.y * 0.75f);
        }
        
        _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x, _rigidbody2D.velocity.y - 0.05f);
        
        _dashCooldown -= IsGrounded() ? Time.deltaTime * 4 : Time.deltaTime;
        
        // A water dash fires on any nonzero Jump axis and caps both axes at 30, e.g. (4, -2)
        // triples to (12, -6).
        if (Input.GetAxisRaw("Jump") != 0 && _dashCooldown <= 0)
        {
            _dashTime += 0.3f;
            _dashCooldown = 1.5f;
            _rigidbody2D.velocity *= 3f;
            
            _rigidbody2D.velocity = new Vector2(Mathf.Clamp(_rigidbody2D.velocity.x, -30, 30),
                Mathf.Clamp(_rigidbody2D.velocity.y, -30, 30));
        }

    }

    /// <summary>
    /// Handles jumps, dash timing and dash input on land; FixedUpdate applies the horizontal motion
    /// from _horizontalInput.
    /// </summary>
    private void GroundMovement()
    {
        _rigidbody2D.gravityScale = gravity;

        _horizontalInput = (int) Input.GetAxisRaw("Horizontal");

        if (Input.GetAxisRaw("Vertical") > 0)
        {
            // _isJumpPressed makes jumping edge-triggered: holding up jumps once, and up must be
            // released before the next jump.
            if (!_isJumpPressed)
            {
                if (Input.GetAxisRaw("Vertical") > 0)
                {
                    // Pressing up once less than 0.2 s of a dash remains ends the dash.
                    if (_dashTime > 0 && _dashTime < 0.2f)
                    {
                        _dashTime = 0;
                    }
                }
                
                if (Input.GetAxisRaw("Vertical") > 0)
                {
                    if (IsGrounded() || _doubleJump || _coyoteTime > 0)
                    {
                        // A ground jump grants a double jump. A coyote jump keeps the double jump
                        // but uses up the coyote window. Any other jump spends the double jump.
                        // E.g. walk off a ledge, jump within 0.5 s, then jump once more in the
                        // air.
                        if (IsGrounded())
                        {
                            _doubleJump = true;
                            _coyoteTime = 0.3f;
                        }
                        else if (!IsGrounded() && _coyoteTime > 0)
                        {
                            _doubleJump = true;
                            _coyoteTime = 0;
                        }
                        else
                        {
                            _doubleJump = false;
                            _coyoteTime = 0;
                        }

                        _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x, jumpForce);
                    }
                }
            }

            _isJumpPressed = true;
        }
        else
        {
            _isJumpPressed = false;
        }

        if (_dashCooldown > 0)
        {
            // Cooldown recovers four times faster on the ground: a 1.5 s cooldown lasts 0.375 s
            // when grounded.
            _dashCooldown -= IsGrounded() ? Time.deltaTime * 4 : Time.deltaTime;
        }

        if (_dashTime > 0)
        {
            _rigidbody2D.gravityScale = 0;
            
            _trail.emitting = true;
            _dashTime -= Time.deltaTime;
        }
        else
        {
            _rigidbody2D.gravityScale = gravity;
            _trail.emitting = false;
        }
        
        // A dash triples velocity, e.g. (8, 5) becomes (24, 15); only y is capped here, and
        // FixedUpdate caps x at 30.
        if (Input.GetAxisRaw("Jump") > 0 && _dashCooldown <= 0)
        {
            _dashTime += 0.3f;
            _dashCooldown = 1.5f;
            _rigidbody2D.velocity *= 3f;

            _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x,
                Mathf.Clamp(_rigidbody2D.velocity.y, -30, 30));
        }
    }

    private void FixedUpdate()
    {
        _rigidbody2D.velocity = new Vector2(Mathf.Clamp(_rigidbody2D.velocity.x, -30, 30), Mathf.Clamp(_rigidbody2D.velocity.y, -30, 30));
        
        if (_dashTime > 0 || _isDashering || IsInWater()) return;

        // The clamp below keeps x within ±speed whatever the impulse adds; without input, x
        // shrinks by a quarter each step.
        if (_horizontalInput != 0)
        {
            _rigidbody2D.AddForce(new Vector2(speed* _horizontalInput, 0), ForceMode2D.Impulse);
        }
        else
        {
            _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x * 0.75f, _rigidbody2D.velocity.y);
        }
        
        _rigidbody2D.velocity = new Vector2(Mathf.Clamp(_rigidbody2D.velocity.x, -speed, speed), Mathf.Clamp(_rigidbody2D.velocity.y, -30, 50));

        // Wind is added after the cap, so steady wind shifts top speed by its own value, e.g.
        // speed 8 with wind (2, 0) gives up to 10 to the right. Scenes without an Environment get
        // no wind.
        if (Environment.instance != null)
        {
            _rigidbody2D.velocity = new Vector2(_rigidbody2D.velocity.x + Environment.instance.windDirection.x,
                _rigidbody2D.velocity.y + Environment.instance.windDirection.y);
        }

    }
    
    /// <summary>
    /// Probes from each direct child transform, so a player with no children is never grounded; the
    /// player's own colliders are ignored.
    /// </summary>
    private bool IsGrounded(float radius = 0.4f)
    {
        foreach (Transform origin in transform)
        {
            foreach (var col in Physics2D.OverlapCircleAll(origin.position, radius, groundLayer.value))
            {
                if (col.gameObject != gameObject) return true;
            }
        }

        return false;
    }
    
    private bool TouchingWall()
    {
        foreach (var col in Physics2D.OverlapCircleAll(transform.position, 0.6f, groundLayer.value))
        {
            if (col.gameObject != gameObject)
                return true;
        }

        return false;
    }

    /// <summary>
    /// True only while touching a pad during a dash and not already riding one. The pad's Dashers
    /// speed, if present, replaces _dashSpeed; otherwise the last value stays.
    /// </summary>
    private bool IsInDasher()
    {
        foreach (var col in Physics2D.OverlapCircleAll(transform.position, 0.4f, dasher.value))
        {
            if (col.gameObject != gameObject)
            {
                
                if (_dashTime > 0 && !_isDashering)
                {
                    Particles.instance.PlayParticle(ParticleType.Dasher, transform.position);
                    
                    var dashers = col.gameObject.GetComponent<Dashers>();
                    if (dashers != null)
                    {
                        _dashSpeed = dashers.speed;
                    }
                }
                    

                return _dashTime > 0 && !_isDashering;
            }
        }

        return false;
    }

    private bool IsDead()
    {
        foreach (var col in Physics2D.OverlapCircleAll(transform.position, 0.45f, deathLayer.value))
        {
            if (col.gameObject != gameObject)
                return true;
        }

        if (gameObject.transform.position.y < -100)
        {
            return true;
        }

        return false;
    }

    private bool IsInWater()
    {
        foreach (var col in Physics2D.OverlapCircleAll(transform.position, 0.45f, water.value))
        {
            if (col.gameObject != gameObject)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Both exits save before Finish: the normal exit marks the level completed, and AltFinish
    /// records the hidden exit.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Finish"))
        {
            var save = LevelLoader.instance.SaveLevel();
            SaveLoadSystem.instance.Save(PlayerPrefs.GetInt("level"), save);
            PauseFinishManager.instance.Finish();
        }
        
        if (other.gameObject.CompareTag("AltFinish"))
        {
            var save = LevelLoader.instance.SaveLevel(true);
            SaveLoadSystem.instance.Save(PlayerPrefs.GetInt("level"), save);
            PauseFinishManager.instance.Finish();
        }
    }

    private IEnumerator OnDead()
    {
        _rigidbody2D.velocity = Vector2.zero;
        _rigidbody2D.simulated = false;
        
        _startedDeathSequence = true;
        GetComponent<SpriteRenderer>().enabled = false;
        Particles.instance.PlayParticle(ParticleType.Death, transform.position);

        // The player stays hidden for 1.43 s, then respawns at the checkpoint.
        yield return new WaitForSeconds(1.43f);

        GetComponent<SpriteRenderer>().enabled = true;

        transform.position = checkpoint;
        _startedDeathSequence = false;
        
        _rigidbody2D.simulated = true;
    }
    
    public void EnableMovement()
    {
        _rigidbody2D.simulated = true;
    }
    
    /// <summary>
    /// Lets the next dash fire at once.
    /// </summary>
    public void ResetDash()
    {
        _dashCooldown = 0f;
    }

    public void ResetDoubleJump()
    {
        _doubleJump = true;
    }
}
