/*
 * Drives a 2D platformer player through a Rigidbody2D: running, jumping, wall sliding and wall
 * jumping, clinging, hanging on webs it spins, digging blocks, attacking, taking hits and being
 * crushed. Update runs its checks in a fixed order, and each one sets shared flags such as jump,
 * hang, the wall-slide pair and the cling pair. FixedUpdate then turns those flags into velocity
 * and gravity in Move and damps horizontal speed in SlowDown. Cooldowns are floats that count down
 * by Time.deltaTime, are clamped at zero, and read as ready when they equal zero. GetHit,
 * HitBounce and Attacking are public entry points that change this state from outside.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets
{
    public class Controller : MonoBehaviour
    {
        Rigidbody2D rb2d;
        float h;
        float v;
        public bool lookingDown;
        /// <summary>
        /// Seconds that down must be held while grounded before lookingDown turns true; GetInput
        /// accumulates the time in lookDownTime.
        /// </summary>
        public float _lookDownTime;
        public float redCooldownTime;
        public float minChargeTime;
        public float chargeAttackTime;
        /// <summary>
        /// Full width of the player's body, set in Start to twice the x of the child
        /// EdgeCollider2D's second point; the ground, head and dig boxes are sized and placed from
        /// it.
        /// </summary>
        float colSize;
        public float _attackCooler;
        public bool grounded;
        bool cling;
        bool jump;
        bool shortJump;
        Vector3 leftHitLoc;
        Vector3 rightHitLoc;
        bool hang;
        public float invincibleTime;
        public int currentHealth;
        public int startingHealth;
        public float hitForceXMod;
        GameObject rightBlock;
        GameObject leftBlock;
        SpriteRenderer rend;
        float hangMod;
        /// <summary>
        /// Seconds left in which a jump is still accepted after leaving the ground; GroundCheck
        /// refills it to fullCoyote on every grounded frame.
        /// </summary>
        float coyote;
        ParticleSystem particles;
        bool leftWallSlide;
        bool rightWallSlide;
        float leftWallCooler;
        float rightWallCooler;
        float wallJumpCooler;
        /// <summary>
        /// Horizontal steering force during a wall jump, eased from minForce up to maxForce in
        /// WallCheck as wallJumpCooler runs out.
        /// </summary>
        float xForce;
        bool leftWallJump;
        bool rightWallJump;
        bool leftCling;
        bool rightCling;
        /// <summary>
        /// True while the matching wall cooler is above zero, so a wall jump still works for a
        /// moment after the player lets go of that wall.
        /// </summary>
        bool leftCoyote;
        bool rightCoyote;
        /// <summary>
        /// Last nonzero horizontal speed; SlowDown divides it by slowMod to ease the player to a
        /// stop.
        /// </summary>
        float previousXSpeed;
        bool stunned;
        float stunCooler;
        float slowMod;
        /// <summary>
        /// Source of the current stun; GetHit ignores further hits from the same object until
        /// StatusCheck clears it when the stun ends.
        /// </summary>
        GameObject lastStunObj;
        float invincibleCooler;
        Animator attackAnim;
        float attackCooler;
        bool chargeAttack;
        float chargeTime;
        SpriteRenderer clubRend;
        bool attacking;
        /// <summary>
        /// Seconds left in the red-to-white fade of the club tint after a full charge.
        /// </summary>
        float redCooldown;
        bool charged;
        float speed;
        float lookDownTime;


        public float _hangMod;
        public float _speed;
        public float _walkSpeed;
        public float _slowMod;
        public float minSpeed;
        public float webSlowMod;
        public float stunSlowMod;
        public float wallSlideSpeed;
        public float fullCoyote;
        public float jumpForce;
        public float wallJumpForce;
        public float _wallJumpCooler;
        public float _leftWallCooler;
        public float _rightWallCooler;
        public LayerMask groundMask;
        public LayerMask webMask;
        public GameObject webPrefab;
        public float webWidth;
        public float fallSpeed;
        public int money;
        public float snapZone;
        public ContactFilter2D levelLeft;
        public ContactFilter2D levelRight;
        public ContactFilter2D groundBelow;
        public ContactFilter2D groundAbove;
        public ContactFilter2D topCrushF;
        public ContactFilter2D bottomCrushF;
        public float minForce;
        public float maxForce;
        public Transform objectHolder;
        public float colDepth;
        public GameObject club;
        public bool facingRight;


        /// <summary>
        /// Caches components. colSize needs a child EdgeCollider2D with at least two points; a
        /// second point at x = 0.5 gives colSize 1.0.
        /// </summary>
        void Start()
        {
            rend = GetComponent<SpriteRenderer>();
            clubRend = club.GetComponent<SpriteRenderer>();
            currentHealth = startingHealth;
            colSize = GetComponentInChildren<EdgeCollider2D>().points[1].x * 2;
            rb2d = GetComponent<Rigidbody2D>();
            particles = GetComponentInChildren<ParticleSystem>();
            attackAnim = GetComponentInChildren<Animator>();
        }


        /// <summary>
        /// Order matters: StatusCheck runs first, so a stun zeroes h and v and GetInput is skipped
        /// in the same frame. WallCheck and Dig read h and v from the previous frame, because
        /// GetInput updates them later in the frame. Dig sets chargeAttack on a Fire3 press before
        /// GetInput handles the charge.
        /// </summary>
        void Update()
        {
            XFlip();
            StatusCheck();
            GroundCheck();
            WallCheck();
            Dig();
            if (!stunned)
                GetInput();
            Cling();
            CrusherCheck();
        }

        /// <summary>
        /// Move sets the velocity from input and flags first. SlowDown then replaces the x velocity
        /// when there is no horizontal input.
        /// </summary>
        void FixedUpdate()
        {
            Move();
            SlowDown();
        }


        private void OnTriggerEnter2D(Collider2D other) //Deal with Webs here
        {
            // Only falling from above the web's centre, while not hanging, not holding down and
            // not stunned, slows the fall; with webSlowMod 2, a y speed of -10 becomes -5.
            if (other.tag == "Web" && rb2d.velocity.y < 0 && transform.position.y > other.transform.position.y && !hang && v >= 0 && !stunned) //Web slow, should only trigger on first touch becuase trigger is bigger than collider
            {
                rb2d.velocity = new Vector2(rb2d.velocity.x, rb2d.velocity.y / webSlowMod);
            }

            if (other.tag == "Treasure")
            {
                // A Treasure-tagged collider has to carry a TreasureScript; its value is added to
                // money before Absorb is called.
                TreasureScript script = other.GetComponent<TreasureScript>();
                money += script.value;
                script.Absorb();
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            // Snaps onto the web only while falling inside the band from the web's centre up to
            // snapZone above it. With the web at y = 3 and snapZone 0.5, a falling player at y =
            // 3.2 is moved to y = 3, stopped and left hanging.
            if (other.tag == "Web" && rb2d.velocity.y < 0 && transform.position.y > other.transform.position.y && transform.position.y < other.transform.position.y + snapZone && !hang && v >= 0 && !stunned)
            {
                transform.position = new Vector2(transform.position.x, other.transform.position.y);
                rb2d.velocity = Vector2.zero;
                hang = true;
                Attach(other.transform.position);

            }

        }

        private void OnTriggerExit2D(Collider2D other)
        {
            // Leaving any web clears hang, so Move turns gravity back on in the next physics step.
            if (other.tag == "Web")
            {
                hang = false;
            }
        }

        void XFlip()
        {
            // Both the input and the actual velocity must point the same way, so knockback against
            // the held direction does not turn the player. A scale of -1 mirrors the sprite and
            // its children, the club included.
            if (h < 0 && rb2d.velocity.x < 0 && !stunned)
            {
                transform.localScale = new Vector3(-1, 1, 1);
                facingRight = false;
            }

            if (h > 0 && rb2d.velocity.x > 0 && !stunned)
            {
                transform.localScale = new Vector3(1, 1, 1);
                facingRight = true;
            }
        }


        void StatusCheck()
        {

            // lookDownTime is counted up in GetInput only while down is held on the ground.
            if(lookDownTime >= _lookDownTime)
            {
                lookingDown = true;
            }
            else
            {
                lookingDown = false;
            }

            //Check if stunned
            if (stunCooler > 0)
            {
                // While stunned, every cling, hang and wall slide is dropped and the input is
                // zeroed. Update also skips GetInput, so h and v stay at 0 until the timer runs
                // out.
                stunned = true;
                stunCooler -= Time.deltaTime;
                slowMod = stunSlowMod;
                leftCling = false;
                rightCling = false;
                cling = false;
                hang = false;
                leftWallSlide = false;
                rightWallSlide = false;
                rend.color = Color.yellow;
                h = 0;
                v = 0;
            }
            else
            {
                // Clearing the stun source once the stun ends lets the same object hit the player
                // again.
                lastStunObj = null;
                stunCooler = 0;
                stunned = false;
                rend.color = Color.white;
                slowMod = _slowMod;

            }

            // Health at or below zero ends the player through the same destroy path that crushing
            // uses.
            if (currentHealth <= 0)
            {
                currentHealth = 0;
                GetCrushed();

            }

            //Check if invincible
            if (invincibleCooler > 0)
            {
                invincibleCooler -= Time.deltaTime;
                // Only the alpha changes here, and the tint set just above is kept, so the stun
                // colour must be chosen before this block runs.
                rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, 0.5f);
            }
            else
            {
                invincibleCooler = 0;
                rend.color = new Color(rend.color.r, rend.color.g, rend.color.b, 1.0f);
            }

            //Check if attackCooler is done
            if (attackCooler > 0)
            {
                attackCooler -= Time.deltaTime;
            }
            else
            {
                attackCooler = 0;
            }

            //Charge Attack
            if (chargeAttack && !charged)
            {

                // The charge builds only while chargeAttack is set and not yet charged. Reaching
                // chargeAttackTime clamps chargeTime, turns the club red and starts the fade
                // timer.
                if (chargeTime < chargeAttackTime)
                {
                    chargeTime += Time.deltaTime;
                    clubRend.color = Color.white;
                }
                else
                {
                    charged = true;
                    chargeTime = chargeAttackTime;
                    clubRend.color = Color.red;
                    redCooldown = redCooldownTime;
                }
            }

            // Any tint other than white fades back with lerpT = redCooldown / redCooldownTime.
            // With 0.25 left of a 0.5 fade, lerpT is 0.5 and the club is half red; at 0 it is
            // white and this block stops running.
            if (clubRend.color != Color.white)
            {

                if (redCooldown > 0)
                {
                    redCooldown -= Time.deltaTime;
                }
                else
                {
                    redCooldown = 0;
                }

                float lerpT = redCooldown / redCooldownTime;
                clubRend.color = Color.Lerp(Color.white, Color.red, lerpT);
            }

        }


        public void GetHit(int damage, float force, float stunTime, Vector2 origin, GameObject hitObj)
        {
            // A hit is ignored while invincible or when it comes from the object that caused the
            // current stun.
            if (lastStunObj != hitObj && invincibleCooler == 0)
            {
                lastStunObj = hitObj;
                float sign = 0;
                stunCooler = stunTime;
                currentHealth -= damage;

                // The knockback sign depends on which side of the origin the player stands.
                float dist = transform.position.x - origin.x;
                // A distance of exactly zero counts as the right side. With force 5 and
                // hitForceXMod 2, a player right of the origin is launched at (10, 5), and one on
                // the left at (-10, 5).
                if (dist >= 0)
                {
                    sign = force;
                }
                else
                {
                    sign = -force;
                }

                rb2d.velocity = new Vector2(sign * hitForceXMod, force);
                invincibleCooler = invincibleTime;
                // Being hit cancels any charge in progress.
                attackAnim.SetBool("Charge", false);
                chargeAttack = false;
                charged = false;
                chargeTime = 0;
            }
        }


        void GetInput()
        {
            // v still holds last frame's value here, because it is read below.
            if(v == -1 && grounded)
            {
                lookDownTime += Time.deltaTime;
            }
            else
            {
                lookDownTime = 0f;
            }

            if (Input.GetButtonDown("Cancel"))
            {
                Application.Quit();
            }
            h = Input.GetAxisRaw("Horizontal");
            v = Input.GetAxisRaw("Vertical");

            // Holding Fire1 runs at _speed unless the charge has passed minChargeTime; otherwise
            // the player walks. A charge past minChargeTime overrides both: with _walkSpeed 4, the
            // speed is 2 on the ground and 4 in the air.
            if (Input.GetButton("Fire1"))
            {
                if(chargeTime < minChargeTime)
                    speed = _speed;
            }
            else
            {
                speed = _walkSpeed;
            }
            if(chargeTime > minChargeTime)
            {
                if(grounded)
                    speed = _walkSpeed/2;
                else
                    speed = _walkSpeed;
            }

            // Queues a jump for Move when the player is grounded, hanging, or still inside coyote
            // time.
            if (grounded || hang || coyote > 0)
            {
                if (Input.GetButtonDown("Jump"))
                {
                    jump = true;
                }
            }



            if (!stunned)
            {
                if (Input.GetButton("Fire3"))
                {
                    // While Fire3 is held, the Charge animation starts only after minChargeTime.
                    if (chargeAttack && chargeTime > minChargeTime)
                    {
                        attackAnim.SetBool("Charge", true);
                    }
                }
            }


            if (chargeAttack)
            {
                // With minChargeTime 0.3 and chargeAttackTime 1.0, a hold of 0.6 releases a weak
                // attack and a hold of 1.0 a strong one. A hold of 0.3 or less just drops the
                // charge animation.
                if (Input.GetButtonUp("Fire3")) //Button up to release charge attack
                {

                    if (chargeTime > minChargeTime)
                    {
                        bool up = false;
                        bool weak = false;
                        if (v > 0)
                            up = true;
                        else
                            up = false;

                        if (chargeTime >= chargeAttackTime)
                        {
                            ChargeAttack(up, weak);
                        }
                        else
                        {
                            weak = true;
                            ChargeAttack(up, weak);
                        }
                    }
                    else
                    {
                        attackAnim.SetBool("Charge", false);
                    }
                    chargeAttack = false;
                    chargeTime = 0;
                }

                if (v > 0)
                {
                    attackAnim.SetBool("AimUp", true);
                }
                else
                {
                    attackAnim.SetBool("AimUp", false);
                }

                // Hanging on a web cancels any charge.
                if (hang)
                {
                    attackAnim.SetBool("Charge", false);
                    chargeAttack = false;
                    charged = false;
                    chargeTime = 0;
                }
            }

            // A wall jump also starts wallJumpCooler. While it runs, Move stops overwriting x
            // velocity, so the push off the wall is kept.
            if (leftWallSlide || rightWallSlide || leftCoyote || rightCoyote)
            {
                if (Input.GetButtonDown("Jump"))
                {
                    jump = true;
                    wallJumpCooler = _wallJumpCooler;
                }
            }

            if (leftWallSlide || rightWallSlide)
            {
                // A wall cling needs a Fire3 press while sliding and holding toward that wall.
                if (Input.GetButtonDown("Fire3"))
                {
                    if (leftWallSlide && h < 0)
                        leftCling = true;

                    if (rightWallSlide && h > 0)
                        rightCling = true;
                }
            }

            // A cling ends when its slide ends or a jump is queued.
            if (!leftWallSlide || jump)
            {
                leftCling = false;

            }

            if (!rightWallSlide || jump)
            {
                rightCling = false;
            }

            // Charging or attacking suppresses wall sliding for this frame; WallCheck recomputes
            // the slides on the next frame.
            if (chargeAttack || attacking)
            {
                leftWallSlide = false;
                rightWallSlide = false;
            }


            // Letting go of Jump while rising cuts the upward speed to a third, for example 9 to
            // 3. This happens once per airborne stretch, until GroundCheck resets shortJump.
            if (rb2d.velocity.y > 0 && Input.GetButtonUp("Jump") && !shortJump)
            {
                rb2d.velocity = new Vector2(rb2d.velocity.x, rb2d.velocity.y / 3);
                shortJump = true;
            }

            if (Input.GetButtonDown("Fire2") && !hang)
            {
                CheckHorizontalWeb();
            }


            // Holding down lets go of webs, walls and clings.
            if (v < 0)
            {
                hang = false;
                leftWallSlide = false;
                rightWallSlide = false;
                leftCling = false;
                rightCling = false;
            }
        }

        void WallCheck()
        {
            // The slides are rebuilt from scratch each frame, so they last only while the contact
            // and the input hold.
            leftWallSlide = false;
            rightWallSlide = false;




            if (!grounded && !hang)
            {
                // The contact filters pick out walls on each side; h here is the input from the
                // previous frame.
                if (rb2d.IsTouching(levelLeft) && h < 0)
                {
                    leftWallCooler = _leftWallCooler;
                    leftWallSlide = true;
                }
                if (rb2d.IsTouching(levelRight) && h > 0)
                {
                    rightWallCooler = _rightWallCooler;
                    rightWallSlide = true;
                }

            }

            if (wallJumpCooler > 0)
            {
                wallJumpCooler -= Time.deltaTime;

            }
            else
            {
                wallJumpCooler = 0;
            }

            // percent rises from 0 to 1 as wallJumpCooler runs out and is eased with a sine. With
            // _wallJumpCooler 0.4 and 0.2 left, percent is 0.5, its sine ease is about 0.71, and
            // xForce is minForce plus 71% of the span to maxForce. Once the cooler reaches 0,
            // xForce equals maxForce.
            float percent = (_wallJumpCooler - wallJumpCooler) / _wallJumpCooler;
            percent = Mathf.Sin(percent * Mathf.PI * 0.5f);
            xForce = Mathf.Lerp(minForce, maxForce, percent);

            // Each side's cooler is refilled while that wall is touched and counts down
            // afterwards, which keeps the matching coyote flag true for a moment.
            if (leftWallCooler > 0)
            {
                leftWallCooler -= Time.deltaTime;

            }
            else
            {
                leftWallCooler = 0;
            }
            if (rightWallCooler > 0)
            {
                rightWallCooler -= Time.deltaTime;
            }
            else
            {
                rightWallCooler = 0;
            }

            if (leftWallCooler > 0)
            {
                leftCoyote = true;
            }
            else
            {
                leftCoyote = false;
            }

            if (rightWallCooler > 0)
            {
                rightCoyote = true;
            }
            else
            {
                rightCoyote = false;
            }
        }

        void GetCrushed()
        {
            // The particles are detached first, so they survive and play after the player object
            // is destroyed.
            particles.transform.SetParent(null);
            particles.Play();
            Destroy(gameObject);
        }

        void CheckHorizontalWeb()
        {
            bool makeWeb = true;

            // Both sides are cast 100 units on webMask. rightBlock and leftBlock keep their values
            // from earlier calls, so the test below compares them with this call's colliders and
            // only counts hits that had a listed tag this time. The web height comes from the
            // block's y, not from the hit point.
            RaycastHit2D rightHit = Physics2D.Raycast(transform.position, Vector2.right, 100f, webMask);
            if (rightHit)
            {
                GameObject hitObj = rightHit.collider.gameObject;
                if (hitObj.tag == "WebBlock" || hitObj.tag == "Webbed" || hitObj.tag == "Trap" || hitObj.tag == "WebbedTrap" || hitObj.tag == "Wall")
                {
                    rightHitLoc = new Vector3(rightHit.point.x, hitObj.transform.position.y, 0);
                    rightBlock = hitObj;
                }

            }

            RaycastHit2D leftHit = Physics2D.Raycast(transform.position, Vector2.left, 100f, webMask);
            if (leftHit)
            {
                GameObject hitObj = leftHit.collider.gameObject;
                if (hitObj.tag == "WebBlock" || hitObj.tag == "Webbed" || hitObj.tag == "Trap" || hitObj.tag == "WebbedTrap" || hitObj.tag == "Wall")
                {
                    leftHitLoc = new Vector3(leftHit.point.x, hitObj.transform.position.y, 0);
                    leftBlock = hitObj;
                }
            }

            // A web needs a hit with a tag from the list on both sides within 100 units and is
            // refused only when both ends are already webbed.
            if (leftHit && rightHit && leftBlock == leftHit.collider.gameObject && rightBlock == rightHit.collider.gameObject)
            {
                if (leftBlock.tag == "Webbed" || leftBlock.tag == "WebbedTrap")
                {
                    if (rightBlock.tag == "Webbed" || rightBlock.tag == "WebbedTrap")
                    {
                        // A web is refused only when both ends are already webbed.
                        makeWeb = false;
                    }
                }

                if (makeWeb)
                    CreateHorizontalWeb();
            }

        }

        void Attach(Vector2 loc)
        {
            // Puts the player at the web's height and stops it; Move sees hang and turns gravity
            // off.
            transform.position = new Vector2(transform.position.x, loc.y);
            rb2d.velocity = Vector2.zero;
            hang = true;
        }

        void CreateHorizontalWeb()
        {
            // The web sits at the midpoint of the two hit points. With hits at x = 2 and x = 8, it
            // is centred at x = 5, has a collider 6 wide and webWidth tall, and takes its height
            // from the right block.
            float xMid = leftHitLoc.x + (rightHitLoc.x - leftHitLoc.x) / 2;
            Vector2 location = new Vector2(xMid, rightHitLoc.y);



            GameObject webObj = Instantiate(webPrefab, location, Quaternion.identity);
            webObj.transform.SetParent(objectHolder);
            // Hands both anchoring blocks to the web's WebScript.
            webObj.GetComponent<WebScript>().Setup(leftBlock, rightBlock);

            List<Vector3> points = new List<Vector3>();
            points.Add(leftHitLoc);
            points.Add(rightHitLoc);

            LineRenderer webLine = webObj.GetComponent<LineRenderer>();
            webLine.startWidth = webWidth;
            webLine.endWidth = webWidth;


            webLine.SetPositions(points.ToArray());
            // The line is drawn in world space between the two hit points.
            webLine.useWorldSpace = true;

            BoxCollider2D webCol = webObj.GetComponent<BoxCollider2D>();
            float xSize = rightHitLoc.x - leftHitLoc.x;
            webCol.size = new Vector2(xSize, webWidth);

            // The player hangs on the new web at its height.
            Attach(location);
        }


        void GroundCheck()
        {
            // Coyote time counts down before the ground test, so it starts falling only once the
            // player has left the ground.
            if (coyote > 0)
            {
                coyote -= Time.deltaTime;

            }
            else
            {
                coyote = 0;
            }
            grounded = false;
            Vector2 loc = new Vector2(transform.position.x, transform.position.y - colSize / 2);
            Vector2 size = new Vector2(colSize, colDepth);
            // A zero-distance box cast acts as an overlap test: a thin box of colSize by colDepth
            // at the feet. The first listed tag ends the search.
            RaycastHit2D[] hits = Physics2D.BoxCastAll(loc, size, 0, Vector2.down, 0, groundMask);
            foreach (RaycastHit2D hit in hits)
            {
                GameObject hitObj = hit.collider.gameObject;
                if (hitObj.tag == "TopCrusher" || hitObj.tag == "BottomCrusher" || hitObj.tag == "Wall" || hitObj.tag == "Level" || hitObj.tag == "Webbed" || hitObj.tag == "Trap" || hitObj.tag == "WebbedTrap")
                {
                    grounded = true;
                    shortJump = false;
                    coyote = fullCoyote;
                    DirtBlockScript script;
                    // Standing on a cracked dirt block that is not already breaking starts it
                    // breaking.
                    if (hitObj.tag == "Level" && hitObj.TryGetComponent<DirtBlockScript>(out script) && script.cracked && !script.breaking)
                    {
                        script.StartBreaking();
                    }
                    break;
                }
            }

        }


        void CrusherCheck()
        {
            bool grip = false;
            bool topCrunch = false;
            bool topCrunch2 = false;
            bool bottomCrunch = false;
            bool bottomCrunch2 = false;
            bool sideCrunch = false;
            bool sideCrunch2 = false;
            Vector2 feet = new Vector2(transform.position.x, transform.position.y - colSize / 2);
            Vector2 size = new Vector2(colSize, colDepth);
            // The same feet box as GroundCheck, plus a matching head box. Each one looks for a
            // moving crusher jaw and for static solids.
            RaycastHit2D[] hitBelow = Physics2D.BoxCastAll(feet, size, 0, Vector2.down, 0, groundMask);
            foreach (RaycastHit2D hit in hitBelow)
            {
                GameObject hitObj = hit.collider.gameObject;
                if (hitObj.tag == "Top" && hitObj.GetComponent<Rigidbody2D>().velocity.y > 0)
                {
                    topCrunch = true;
                    grip = true;
                }
                if (hitObj.tag == "Bottom" && hitObj.GetComponent<Rigidbody2D>().velocity.y > 0)
                {
                    bottomCrunch = true;
                    grip = true;
                }
                if (hitObj.tag == "Wall" || hitObj.tag == "Level" || hitObj.tag == "Webbed" || hitObj.tag == "Trap" || hitObj.tag == "WebbedTrap")
                {
                    sideCrunch = true;
                }
            }
            Vector2 head = new Vector2(transform.position.x, transform.position.y + colSize / 2);
            RaycastHit2D[] hitAbove = Physics2D.BoxCastAll(head, size, 0, Vector2.up, 0, groundMask);
            foreach (RaycastHit2D hit in hitAbove)
            {
                GameObject hitObj = hit.collider.gameObject;
                if (hitObj.tag == "Top" && hitObj.GetComponent<Rigidbody2D>().velocity.y < 0)
                {
                    topCrunch2 = true;
                    grip = true;
                }
                if (hitObj.tag == "Bottom" && hitObj.GetComponent<Rigidbody2D>().velocity.y < 0)
                {
                    bottomCrunch2 = true;
                    grip = true;
                }
                if (hitObj.tag == "Wall" || hitObj.tag == "Level" || hitObj.tag == "Webbed" || hitObj.tag == "Trap" || hitObj.tag == "WebbedTrap")
                {
                    sideCrunch2 = true;
                }
            }

            // The player is crushed between a rising Bottom jaw below and a falling Top jaw above,
            // or between any moving jaw and a static solid on the opposite side. For example,
            // standing on Level while a Top jaw descends overhead crushes the player.
            if ((bottomCrunch && topCrunch2) || (sideCrunch && bottomCrunch2) || (sideCrunch && topCrunch2) || (sideCrunch2 && topCrunch) || (sideCrunch2 && bottomCrunch))
            {
                GetCrushed();
            }

            // Touching a moving jaw drops any hang or wall cling.
            if (grip)
            {
                hang = false;
                leftCling = false;
                rightCling = false;
            }
        }


        public void HitBounce()
        {
            // Queues a jump for the next Move, whether or not the player is grounded.
            jump = true;
        }


        void Move()
        {
            // Hanging forces walking speed and cancels wall slides.
            if (hang)
            {
                leftWallSlide = false;
                rightWallSlide = false;
                speed = _walkSpeed;
            }

            // While a wall jump is running, x velocity is not set directly, so the push off the
            // wall survives and is only steered by AddForce below.
            if (wallJumpCooler == 0 && !stunned)
            {
                rb2d.velocity = new Vector2(speed * h, rb2d.velocity.y);
            }


            // Any downward speed during a wall slide is replaced with wallSlideSpeed.
            if (leftWallSlide || rightWallSlide)
            {
                if (rb2d.velocity.y < 0)
                    rb2d.velocity = new Vector2(rb2d.velocity.x, wallSlideSpeed);
            }

            // The wall push sets x first and the jump sets y after it. The coyote timer and wall
            // coolers are cleared so the same jump cannot fire again.
            if (jump)
            {
                if (leftWallSlide || leftCoyote)
                {
                    rb2d.velocity = new Vector2(wallJumpForce, rb2d.velocity.y);
                    leftWallJump = true;
                }
                if (rightWallSlide || rightCoyote)
                {
                    rb2d.velocity = new Vector2(-wallJumpForce, rb2d.velocity.y);
                    rightWallJump = true;
                }


                rb2d.velocity = new Vector2(rb2d.velocity.x, jumpForce);
                jump = false;
                hang = false;
                coyote = 0;
                leftWallCooler = 0;
                rightWallCooler = 0;
            }

            if (wallJumpCooler > 0 && !cling)
            {
                // Steering away from the wall that was jumped from gets half force; steering back
                // toward it gets full force. With xForce 20 and h = 1 after a left-wall jump, the
                // force is 10.
                if ((h > 0 && leftWallJump) || (h < 0 && rightWallJump))
                {
                    rb2d.AddForce(new Vector2(xForce / 2 * h, 0));
                }
                else
                {
                    rb2d.AddForce(new Vector2(xForce * h, 0));
                }
            }
            else
            {
                leftWallJump = false;
                rightWallJump = false;
            }

            // Any cling or hang switches gravity off. Clings also stop the player on every step,
            // while a hang keeps the velocity Attach set.
            if (cling || hang || leftCling || rightCling)
            {
                if (!hang)
                {
                    rb2d.velocity = Vector2.zero;
                }
                rb2d.gravityScale = 0;
            }
            else
            {
                rb2d.gravityScale = 1;
            }

            // fallSpeed is a floor on y velocity, so no fall can be faster than it.
            if (rb2d.velocity.y < fallSpeed)
            {
                rb2d.velocity = new Vector2(rb2d.velocity.x, fallSpeed);
            }

            if (grounded)
            {
                // Landing clears all wall-jump timers.
                wallJumpCooler = 0;
                leftWallCooler = 0;
                rightWallCooler = 0;
            }
        }

        void SlowDown()
        {
            if (cling)
            {
                previousXSpeed = 0;
            }

            // Remembers the last nonzero x speed. A ceiling cling first zeroes it, so no slide is
            // carried over.
            if (Mathf.Abs(rb2d.velocity.x) > 0)
            {
                previousXSpeed = rb2d.velocity.x;
            }


            // With no horizontal input, speed is divided by slowMod on each step until it is at or
            // below minSpeed. With slowMod 1.5, a speed of 6 drops to 4 and then to about 2.67. A
            // stun swaps in stunSlowMod.
            if (Mathf.Abs(previousXSpeed) > minSpeed && h == 0)
            {
                previousXSpeed /= slowMod;
                rb2d.velocity = new Vector2(previousXSpeed, rb2d.velocity.y);
            }
        }

        void Cling()
        {
            // A ceiling cling lasts only while the top contact holds and up is held; it is
            // recomputed every frame.
            if (rb2d.IsTouching(groundAbove) && v > 0)
            {
                cling = true;
            }
            else
            {
                cling = false;
            }
        }

        void Dig()
        {
            bool canDig = false;

            bool tryBreak = false;
            Vector2 pos = Vector2.zero;
            Vector2 posOffset = Vector2.zero;
            Vector2 posSize = Vector2.zero;

            // A Fire3 press starts a charge and picks the attack direction. Vertical input is
            // checked last and wins over horizontal input, and down while grounded cancels the
            // attack.
            if (Input.GetButtonDown("Fire3") && !stunned && !hang)
            {
                canDig = true;

                chargeAttack = true;
                if (h > 0)
                {
                    posOffset = Vector2.right;
                }
                if (h < 0)
                {
                    posOffset = Vector2.left;
                }
                if (v > 0)
                {
                    posOffset = Vector2.up;
                }
                if (v < 0)
                {

                    if (!grounded)
                    {
                        posOffset = Vector2.down;
                    }
                    else
                    {
                        canDig = false;
                        posOffset = Vector2.zero;
                    }
                }

            }

            // While grounded, hanging or wall clinging, the press first probes a 0.1-thick box at
            // the body edge in the held direction. The later checks overwrite earlier ones, so
            // left beats right and right beats down.
            if (grounded || hang || leftCling || rightCling)
            {
                if (v < 0 && Input.GetButtonDown("Fire3"))
                {
                    pos = new Vector2(transform.position.x, transform.position.y - colSize / 2);
                    posSize = new Vector2(colSize, 0.1f);
                    posOffset = Vector2.down;
                    tryBreak = true;
                }
                if (h > 0 && Input.GetButtonDown("Fire3"))
                {
                    pos = new Vector2(transform.position.x + colSize / 2, transform.position.y);
                    posSize = new Vector2(0.1f, colSize);
                    posOffset = Vector2.right;
                    tryBreak = true;
                }
                if (h < 0 && Input.GetButtonDown("Fire3"))
                {
                    pos = new Vector2(transform.position.x - colSize / 2, transform.position.y);
                    posSize = new Vector2(0.1f, colSize);
                    posOffset = Vector2.left;
                    tryBreak = true;
                }
            }

            if (cling)
            {
                if (v > 0 && Input.GetButtonDown("Fire3"))
                {
                    pos = new Vector2(transform.position.x, transform.position.y + colSize / 2);
                    posSize = new Vector2(colSize, 0.1f);
                    posOffset = Vector2.up;
                    tryBreak = true;
                }
            }

            // A hit block turns the press into a dig, which cancels both the attack and the
            // charge.
            if (tryBreak)
            {
                if (BreakBlock(pos, posSize, posOffset))
                {
                    canDig = false;
                    chargeAttack = false;
                }
            }
            // A plain attack also needs no wall slide, a finished cooldown and no charge attack
            // still playing.
            if (canDig && !leftWallSlide && !rightWallSlide && attackCooler == 0 && !attacking)
            {
                Attack(posOffset);
            }
        }

        bool BreakBlock(Vector2 loc, Vector2 size, Vector2 dir)
        {
            bool canBreak = false;
            // A zero-distance box cast works as an overlap test. A Level or Webbed block loses 1
            // point of damage if it has a DirtBlockScript, a Wall only blocks, and the first match
            // decides.
            RaycastHit2D[] hits = Physics2D.BoxCastAll(loc, size, 0, dir, 0, groundMask);
            foreach (RaycastHit2D hit in hits)
            {
                GameObject hitObj = hit.collider.gameObject;
                if (hitObj.tag == "Level" || hitObj.tag == "Webbed")
                {

                    if (hitObj.TryGetComponent<DirtBlockScript>(out DirtBlockScript script))
                        script.Damage(1);
                    canBreak = true;
                    break;

                }
                if (hitObj.tag == "Wall")
                {
                    canBreak = true;
                    break;

                }

            }
            return canBreak;
        }


        void Attack(Vector2 direction)
        {

            // A zero direction means no direction was held, so it gets the side attack too.
            if (direction == Vector2.zero || direction == Vector2.left || direction == Vector2.right)
            {
                attackAnim.SetTrigger("SideAttack");
            }
            if (direction == Vector2.up)
            {
                attackAnim.SetTrigger("UpAttack");
            }
            if (direction == Vector2.down)
            {
                attackAnim.SetTrigger("DownAttack");
            }

            attackCooler = _attackCooler;
        }


        void ChargeAttack(bool up, bool weak)
        {
            if (up)
            {
                if (weak)
                {
                    attackAnim.SetTrigger("WeakUpChargeAttack");

                }
                else
                {

                    attackAnim.SetTrigger("StrongUpChargeAttack");
                }
            }
            else
            {
                if (weak)
                {
                    attackAnim.SetTrigger("WeakChargeAttack");

                }
                else
                {

                    attackAnim.SetTrigger("StrongChargeAttack");
                }
            }
            // attacking stays true until Attacking is called; until then Dig starts no plain
            // attack and GetInput keeps wall slides off.
            attackAnim.SetBool("Charge", false);
            attacking = true;
            charged = false;
        }

        public void Attacking()
        {
            attacking = false;
        }
    }
}
