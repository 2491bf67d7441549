/*
 * Drives the player body from keyboard axes and the space key, moving a Rigidbody and using sphere
 * casts to score, push or pull WorldItem objects. Update runs each frame to align the body to the
 * ground, set grounded, build dash charge and advance the dash and inhale timers. FixedUpdate
 * reads those flags to apply thrust, braking, dash release, shockwave, inhale and turning. On the
 * ground, a short tap of space can fire a shockwave, a hold past one second starts an inhale, and
 * pressing space while reversing charges a dash. Input stops once SystemController reports game
 * over.
 */
using UnityEngine;

public class PibbotPhysics : MonoBehaviour
{
    public Transform backLeft;
    public Transform backRight;
    public Transform frontLeft;
    public Transform frontRight;
    public RaycastHit hit;

    public float power = 1.0f;
    public float speed = 100.0f;
    public float maxSpeed = 100.0f;
    public Vector3 upDir;

    public bool inhaleReset = true;

    public int multiplierUpgrade;
    public int dashUpgrade;
    public int shockwaveUpgrade;
    public int inhaleUpgrade;

    public float xAxis;
    public float yAxis;
    public bool grounded = true;

    public bool spaceState;
    public bool dashCharging;
    public float dashCharge;
    public bool inhaleActive;
    public bool inhaleDelay;
    public float inhaleDelayTimer;

    public bool dashActive;
    public float dashTimer;

    public Rigidbody rigidBody;
    public float yNavRotation;
    public SystemController system;

    public ParticleSystem dashChargeParticle;
    public ParticleSystem dashActionParticle;
    public ParticleSystem inhaleParticle;
    public ParticleSystem slamParticle;

    public int speedLevel;
    public int powerLevel;
    public int dashLevel;
    public int shockwaveLevel;
    public int inhaleLevel;

    // Start is called before the first frame update
    void Start()
    {
        rigidBody = gameObject.GetComponent<Rigidbody>();

        speedLevel = PlayerPrefs.GetInt("speedLevel", 0);
        powerLevel = PlayerPrefs.GetInt("powerLevel", 0);
        dashLevel = PlayerPrefs.GetInt("dashLevel", 0);
        shockwaveLevel = PlayerPrefs.GetInt("shockwaveLevel", 0);
        inhaleLevel = PlayerPrefs.GetInt("inhaleLevel", 0);

        // Mass is powerLevel + 1, and forward thrust below is multiplied by the same factor. So
        // powerLevel leaves thrust acceleration unchanged, and only speedLevel raises it.
        rigidBody.mass = (powerLevel + 1);
    }

    private void FixedUpdate()
    {
        if (!system.GameOverState)
        {
            yAxis = Input.GetAxis("Vertical");
            xAxis = Input.GetAxis("Horizontal");

            // For two seconds after a dash release, a radius 1 sphere is swept 4 units ahead each
            // step. Each WorldItem it touches is scored, which ScoreItem allows only once, and is
            // pushed away with force 50.
            if (dashActive)
            {

                RaycastHit[] hits = Physics.SphereCastAll(transform.position, 1.0f, transform.forward * 4.0f, 4.0f);

                foreach (RaycastHit hit in hits)
                {
                    WorldItem wi = hit.collider.gameObject.GetComponent<WorldItem>();
                    if (wi != null)
                    {
                        //Explode costs
                        wi.ScoreItem();
                        wi.rigidBody.AddForce((hit.collider.gameObject.transform.position - transform.position).normalized * 50.0f, ForceMode.Force);
                    }
                }
            }

            if (grounded)
            {

                //Forward speed movement
                if ((rigidBody.velocity.magnitude <= maxSpeed + (maxSpeed * (0.5f * speedLevel))) && yAxis > 0.0f )
                {
                    // Thrust stops above maxSpeed * (1 + 0.5 * speedLevel); with maxSpeed 100 and
                    // speedLevel 2 the cap is 200.
                    rigidBody.AddForce(transform.forward * speed * yAxis * (powerLevel + 1) * (speedLevel + 1));
                }

                //Breaks
                if (yAxis < 0.0f)
                {
                    // Removing 5% of the magnitude along the velocity direction scales velocity by
                    // 0.95 per fixed step, so reverse input brakes instead of driving backward.
                    rigidBody.velocity = rigidBody.velocity - (rigidBody.velocity.magnitude * 0.05f) * rigidBody.velocity.normalized;
                }

                //Dash discharge
                if(dashCharging == true && yAxis >= 0.0f)
                {
                    // Release happens once reverse input ends, as one step of force speed *
                    // dashCharge * 1.5 * (powerLevel + 1) * (speedLevel + 1). For example, 100 *
                    // 50 * 1.5 = 7500 with both levels at 0. The charge is then cleared and the
                    // dash sweep starts.
                    rigidBody.AddForce(transform.forward * speed * dashCharge * 1.5f * (powerLevel + 1) * (speedLevel + 1));
                    dashCharging = false;
                    dashCharge = 0.0f;

                    dashActionParticle.Play();

                    dashActive = true;
                }

                if (!Input.GetKey(KeyCode.Space))
                {
                    // This must run before the shockwave check. On the first step after release it
                    // re-arms inhaleReset, which the inhale start had cleared.
                    inhaleReset = true; // Reset inhale if the player releases space
                }

                //Shockwave
                if (!inhaleActive && !dashCharging)
                {
                    // Catches a tap. The press set inhaleDelay, so if space is let go before the
                    // one-second delay ends, inhaleDelay is still true here and the shockwave
                    // fires. A longer hold sets inhaleActive, which skips this.
                    if (Input.GetKeyUp(KeyCode.Space) || (inhaleDelay == true && Input.GetKey(KeyCode.Space) == false))
                    {
                        if(inhaleReset == true && shockwaveLevel > 0)
                        {
                            slamParticle.Play();

                            // The radius is 5 + 2 * shockwaveLevel (7 at level 1). Items are
                            // pushed outward with 200 * shockwaveLevel plus 50 upward, but they
                            // are not scored.
                            RaycastHit[] hits = Physics.SphereCastAll(transform.position, (5 + (shockwaveLevel * 2)), transform.up);

                            foreach (RaycastHit hit in hits)
                            {
                                WorldItem wi = hit.collider.gameObject.GetComponent<WorldItem>();
                                if (wi != null)
                                {
                                    wi.rigidBody.AddForce((hit.collider.gameObject.transform.position - transform.position).normalized * (200 * shockwaveLevel) + new Vector3(0, 50.0f, 0), ForceMode.Force);
                                }
                            }
                        }
                    }
                }

                //Inhale Controls
                if(!dashCharging && !inhaleActive && !inhaleDelay && Input.GetKey(KeyCode.Space) && inhaleReset == true)
                {
                    // Clearing inhaleReset means a held key cannot arm another delay until space
                    // is released.
                    inhaleDelay = true;
                    inhaleReset = false;
                }

                if(inhaleDelay)
                {
                    if(Input.GetKey(KeyCode.Space))
                    {
                        // inhaleDelayTimer grows in Update only while space is held; past one
                        // second the hold becomes an inhale.
                        if(inhaleDelayTimer > 1.0f)
                        {
                            inhaleActive = true;
                            inhaleDelay = false;
                            inhaleDelayTimer = 0.0f;
                        }
                    }
                    else
                    {
                        inhaleDelay = false;
                        inhaleDelayTimer = 0.0f;
                    }
                }

                if (inhaleActive)
                {

                    if (!Input.GetKey(KeyCode.Space))
                    {
                        inhaleActive = false;
                        inhaleDelay = false;
                    }
                    else
                    {
                        // Below level 1 the inhale does nothing. Otherwise, each step pulls every
                        // WorldItem returned by the radius 5 * inhaleLevel cast toward the body
                        // with force 5 * inhaleLevel. It also zeroes the body's own velocity,
                        // holding it still.
                        if (inhaleLevel > 0)
                        {
                            inhaleParticle.Play();

                            RaycastHit[] hits = Physics.SphereCastAll(transform.position, 5.0f * inhaleLevel, transform.up, 0.0f);

                            foreach (RaycastHit hit in hits)
                            {
                                WorldItem wi = hit.collider.gameObject.GetComponent<WorldItem>();
                                if (wi != null)
                                {
                                    wi.rigidBody.AddForce((transform.position - hit.collider.gameObject.transform.position).normalized * 5.0f * inhaleLevel);
                                }
                            }

                            //Strip away velocity
                            rigidBody.velocity = new Vector3(0.0f, 0.0f, 0.0f);

                            inhaleDelay = false; // No more delay while inhaling.
                        }
                    }

                }

                //Left Right Turning
                if (xAxis != 0.0f)
                {
                    // Turns by xAxis * speed * 0.05 degrees per fixed step, up to 5 at speed 100,
                    // so speed also sets the turn rate.
                    transform.Rotate(transform.up * xAxis * speed * 0.05f);
                }

            }
        
        }
    }
    private void Update()
    {

        if (!system.GameOverState)
        {
            alignToGround();

            //Check dash charge input
            if (grounded && yAxis < 0.0f && Input.GetKeyDown(KeyCode.Space) && dashLevel > 0)
            {
                // Each press adds 20 * dashLevel, capped at 50 * dashLevel; at level 1, successive
                // presses give 20, 40, then 50.
                dashCharging = true;
                dashCharge += 20 * dashLevel;

                dashChargeParticle.Play();

                if (dashCharge > 50 * dashLevel)
                {
                    dashCharge = 50 * dashLevel;
                }
            }

            if (dashCharging)
            {
                // Held charge decays 5 per second but not below 20, which is the minimum a release
                // uses.
                dashCharge -= Time.deltaTime * 5.0f;
                if (dashCharge < 20.0f)
                {
                    dashCharge = 20.0f;
                }
            }

            if (dashActive)
            {
                dashTimer += Time.deltaTime;
                if (dashTimer > 2.0f)
                {
                    dashTimer = 0.0f;
                    dashActive = false;
                }
            }

            if(inhaleDelay && Input.GetKey(KeyCode.Space))
            {
                inhaleDelayTimer += Time.deltaTime;
            }
        }
    }

    protected void alignToGround()
    {
        RaycastHit hit;
        bool doesRaycast = false;

        LayerMask mask = LayerMask.GetMask("Ground");

        // Rays of length 1 run down the body's own up axis on the Ground layer. The first starts
        // one unit ahead, and the second starts from the centre only if the first misses. A miss
        // on both clears grounded, which FixedUpdate checks before any movement.
        if (Physics.Raycast(transform.position + transform.forward, -transform.up, out hit, 1.0f, mask))
        {
            doesRaycast = true;
        }
        else
        {
            if (Physics.Raycast(transform.position, -transform.up, out hit, 1.0f, mask))
            {
                doesRaycast = true;
            }
        }

        if (doesRaycast)
        {
            grounded = true;
            Quaternion groundRotation = Quaternion.FromToRotation(transform.up, hit.normal);
            // A factor of 10 * deltaTime closes about a sixth of the tilt per frame at 60 frames
            // per second, rather than snapping to the normal.
            transform.rotation
                = Quaternion.Slerp(transform.rotation, groundRotation * transform.rotation, 10.0f * Time.deltaTime);
        }
        else
        {
            grounded = false;
        }
    }
}
