/*
 * Builds the level's prefabs and its one scene in code on top of the small engine in Engine.cs.
 * Prefabs creates every template, marks it with Engine.Prefab and stores it in the static fields;
 * Scene then places live copies of them. Prefabs must run before any field is read, and because
 * Engine.Load clears every object, prefabs included, Scene calls Prefabs again on each load. Small
 * helpers attach sprites, colliders, damage and contact filters. Builders such as Dirt, Grub,
 * Player, Room and Chunk combine those helpers into the larger templates.
 */
using System;
using Assets;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Builds every prefab and the scene in code, with the tags, layers and inspector values that the
    /// scene and prefab files held. The art is blank: a sprite colour.
    /// </summary>
    public static class Level
    {
        /// <summary>
        /// Layer numbers, also used as bit positions in masks, e.g. (1 &lt;&lt; ground) | (1
        /// &lt;&lt; marker) = 256 + 32768 = 33024.
        /// </summary>
        public const int ground = 8, webLayer = 9, crusherLayer = 10, playerLayer = 11, playerTriggers = 12, enemyLayer = 13, hazard = 14, marker = 15;

        /// <summary>
        /// Filled by Prefabs and null until it has run; each reload replaces them with freshly
        /// built prefabs.
        /// </summary>
        public static GameObject player, web, treasure, grub, wall, spikes, topCrusher, bottomCrusher, crushParent;
        public static GameObject softBlock, normalBlock, hardBlock, crackedSoftBlock, crackedNormalBlock, crackedHardBlock;
        public static GameObject roomA, roomB, bigRoom, dirtChunk, wallChunk;

        /// <summary>
        /// Base colour of every dirt block and also its normalColor, so an undamaged block keeps
        /// the sprite colour it was built with.
        /// </summary>
        static readonly Color dirt = new Color(0.55f, 0.35f, 0.2f);

        /// <summary>The scene: the map generator, the player at the entry, treasure, a hand-placed crusher pair, the camera and the debug controls.</summary>
        public static void Scene()
        {
            // Must come first: everything below reads prefab fields, and the load that runs this
            // method has just destroyed the previous prefabs.
            Prefabs();
            Transform map = new GameObject("Map").transform;
            Transform holder = new GameObject("Objects").transform;
            MapGen gen = new GameObject("MapGen").AddComponent<MapGen>();
            gen.littleChunks = new[] { roomA, roomB };
            gen.bigChunks = new[] { bigRoom };
            gen.mapSizeInChunks = 6;
            gen.tile = normalBlock;
            gen.map = map;
            gen.solidDirtChunk = dirtChunk;
            gen.solidWallChunk = wallChunk;
            // Ground and marker layers together, 256 | 32768 = 33024, so the generator sees both
            // placed blocks and room markers.
            gen.blockLayer = (1 << ground) | (1 << marker);

            GameObject hero = Put(player, 0, 1.9f);
            // Set on the live copy because the holder is a scene object made a few lines above,
            // not part of the prefab.
            hero.GetComponent<Controller>().objectHolder = holder;
            Put(treasure, 3, 2.2f);

            // The three pieces share x = -6.5, with the parent at y = 4 midway between the bottom
            // half at y = 2 and the top half at y = 6.
            Dummy dummy = new GameObject("Dummy").AddComponent<Dummy>();
            dummy.obj = Put(crushParent, -6.5f, 4);
            dummy.bottom = Put(bottomCrusher, -6.5f, 2);
            dummy.top = Put(topCrusher, -6.5f, 6);

            Camera();
            new GameObject("DebugControls").AddComponent<DebugControls>().frameRate = 60;
        }

        /// <summary>The camera that follows the player.</summary>
        public static CameraFollow Camera()
        {
            GameObject cam = new GameObject("Main Camera");
            // z = -10 keeps the camera in front of the sprites, which all sit at z = 0.
            cam.transform.position = new Vector3(0, 0, -10);
            CameraFollow follow = cam.AddComponent<CameraFollow>();
            follow.followTime = 0.2f;
            follow.maxSpeed = 50;
            // Bounds span x from -10 to 10 and y from -25 to 0.
            follow.minLoc = new Vector2(-10, -25);
            follow.maxLoc = new Vector2(10, 0);
            follow.lookDownDist = 3;
            follow.overView = new Vector3(0, -12, -20);
            return follow;
        }

        /// <summary>A live copy of prefab at (x, y).</summary>
        public static GameObject Put(GameObject prefab, float x, float y) => Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity);

        /// <summary>
        /// Builds every prefab in dependency order: blocks, wall, spikes and crushers before Room
        /// stores them, web before Player, grub before Room, and normalBlock and wall before Chunk.
        /// </summary>
        public static void Prefabs()
        {
            // Layer 12 holds the player's hurtbox, club and hitbox; layer 0 holds the treasure,
            // the crush parent, the web and the effect children.
            Physics2D.IgnoreLayerCollision(playerTriggers, 0);
            // The second argument is the block's health, 1 to 3; the cracked variants use the same
            // healths with the flag set.
            softBlock = Dirt("SoftBlock", 1, false);
            normalBlock = Dirt("NormalBlock", 2, false);
            hardBlock = Dirt("HardBlock", 3, false);
            crackedSoftBlock = Dirt("CrackedSoftBlock", 1, true);
            crackedNormalBlock = Dirt("CrackedNormalBlock", 2, true);
            crackedHardBlock = Dirt("CrackedHardBlock", 3, true);

            wall = Prefab("Wall", "Wall", ground, Grey(0.5f));
            Box(wall, 1, 1, false);

            spikes = Prefab("SpikeBlock", "Trap", ground, Grey(0.4f));
            Box(spikes, 1, 1, false);
            // The spike child sits at local y = 0.5, the block's top face, so its 0.5-high trigger
            // covers y 0.25 to 0.75 and sticks out above the block.
            GameObject points = Child(spikes, "Spikes", "Spikes", hazard, 0, 0.5f);
            Box(points, 0.8f, 0.5f, true);
            Damage(points, 1, 6, 0.5f);

            topCrusher = CrusherHalf(true);
            bottomCrusher = CrusherHalf(false);
            // Layer 0 and white, with no collider, unlike the two crusher halves.
            crushParent = Prefab("CrushParent", "Untagged", 0, Color.white);
            CrushParent parent = crushParent.AddComponent<CrushParent>();
            parent._inactiveTime = 2;
            parent.crushSpeed = 4;
            parent.uncrushSpeed = 2;
            parent._activeWaitTime = 0.5f;

            // Bypasses the Prefab helper, so the web has no SpriteRenderer and stays on layer 0;
            // the LineRenderer draws it instead.
            web = Engine.Prefab(new GameObject("Web") { tag = "Web" });
            Box(web, 1, 0.1f, true);
            web.AddComponent<LineRenderer>();
            web.AddComponent<WebScript>();

            treasure = Prefab("Treasure", "Treasure", 0, Color.yellow);
            Box(treasure, 0.6f, 0.6f, true);
            // Kinematic, so the body exists for the trigger without gravity pulling the treasure
            // down.
            treasure.AddComponent<Rigidbody2D>().isKinematic = true;
            treasure.AddComponent<TreasureScript>().value = 10;
            FloatingScript floating = treasure.AddComponent<FloatingScript>();
            floating.speed = 0.5f;
            floating.speedMod = 0.05f;
            Child(treasure, "Sparkle", "Untagged", 0, 0, 0).AddComponent<ParticleSystem>().Play();

            // Grub must exist before Room stores it, and Player needs web already built for
            // webPrefab.
            grub = Grub();
            player = Player();

            // Room indexes rows[row][col] with col below the row count, so each room must have at
            // least as many characters per row as it has rows.
            roomA = Room("5x5", "##t##", ".....", ".....", "w...w", "secse");
            roomB = Room("5x5", "t###t", ".....", "..w..", ".....", "cesec");
            bigRoom = Room("10x10", "###tt#t###", "..........", "..#....#..", "w........w", "#e#....#e#",
                "..........", "..........", "w.#....#.w", "..........", "s#eccsce#s");
            dirtChunk = Chunk(normalBlock);
            wallChunk = Chunk(wall);
        }

        /// <summary>
        /// Marks the object as a prefab before adding the sprite; a layer of 0 and tag "Untagged"
        /// leave the defaults.
        /// </summary>
        static GameObject Prefab(string name, string tag, int layer, Color color)
        {
            GameObject obj = Engine.Prefab(new GameObject(name) { tag = tag, layer = layer });
            obj.AddComponent<SpriteRenderer>().color = color;
            return obj;
        }

        static Color Grey(float v) => new Color(v, v, v);

        /// <summary>
        /// The position is local to parent, so children move with the prefab's copies.
        /// </summary>
        static GameObject Child(GameObject parent, string name, string tag, int layer, float x, float y)
        {
            GameObject obj = new GameObject(name) { tag = tag, layer = layer };
            obj.transform.SetParent(parent.transform);
            obj.transform.localPosition = new Vector3(x, y, 0);
            return obj;
        }

        /// <summary>
        /// Returns the collider so a caller can change it further, as Player does to start the
        /// hitbox disabled.
        /// </summary>
        static BoxCollider2D Box(GameObject obj, float width, float height, bool trigger)
        {
            BoxCollider2D box = obj.AddComponent<BoxCollider2D>();
            box.size = new Vector2(width, height);
            box.isTrigger = trigger;
            return box;
        }

        static void Damage(GameObject obj, int damage, float hitForce, float stunTime)
        {
            DamageScript script = obj.AddComponent<DamageScript>();
            script.damage = damage;
            script.hitForce = hitForce;
            script.stunTime = stunTime;
        }

        /// <summary>Touching filters on mask, for a contact whose normal points at angle.</summary>
        static ContactFilter2D Filter(int mask, float angle) => new ContactFilter2D
        {
            layerMask = mask,
            useLayerMask = true,
            useNormalAngle = true,
            minNormalAngle = angle - 10,
            maxNormalAngle = angle + 10,
        };

        /// <summary>A dirt block, with the larger web-able trigger around it.</summary>
        static GameObject Dirt(string name, int health, bool cracked)
        {
            // All dirt blocks share tag "Level", the ground layer and a 1x1 solid box; only health
            // and cracked differ.
            GameObject block = Prefab(name, "Level", ground, dirt);
            Box(block, 1, 1, false);
            DirtBlockScript script = block.AddComponent<DirtBlockScript>();
            script.health = health;
            script.cracked = cracked;
            // Three shades: darker for strong, the base dirt for normal, lighter for weak.
            script.strongColor = new Color(0.35f, 0.2f, 0.1f);
            script.normalColor = dirt;
            script.weakColor = new Color(0.75f, 0.55f, 0.35f);
            script._breakTime = 0.5f;
            // The 1.2 trigger reaches 0.1 past each face on webLayer, which the player's webMask
            // includes alongside ground.
            Box(Child(block, "WebPoint", "WebBlock", webLayer, 0, 0), 1.2f, 1.2f, true);
            return block;
        }

        /// <summary>A crusher housing with its moving half as a child.</summary>
        static GameObject CrusherHalf(bool top)
        {
            // The housing is solid ground; the red moving head is a child on crusherLayer, which
            // ground and enemy masks also include.
            GameObject housing = Prefab(top ? "TopCrusher" : "BottomCrusher", top ? "TopCrusher" : "BottomCrusher", ground, Grey(0.3f));
            Box(housing, 1, 1, false);
            GameObject head = Child(housing, top ? "Top" : "Bottom", top ? "Top" : "Bottom", crusherLayer, 0, 0);
            head.AddComponent<SpriteRenderer>().color = Color.red;
            Box(head, 1, 1, false);
            // Kinematic, so the head moves only when a script moves it, not under gravity or
            // pushes.
            head.AddComponent<Rigidbody2D>().isKinematic = true;
            CrusherScript script = head.AddComponent<CrusherScript>();
            // top and bottom are always opposite.
            script.top = top;
            script.bottom = !top;
            script.stopBuffer = 0.5f;
            return housing;
        }

        static GameObject Grub()
        {
            GameObject obj = Prefab("Grub", "Enemy", enemyLayer, new Color(0.3f, 0.8f, 0.3f));
            obj.AddComponent<Rigidbody2D>();
            // Radius 0.4 gives a 0.8 diameter, smaller than a 1-unit block.
            obj.AddComponent<CircleCollider2D>().radius = 0.4f;
            AIMain main = obj.AddComponent<AIMain>();
            main.startingHealth = 2;
            main.fullDeadTime = 1;
            main.stunColor = Color.yellow;
            main.deadColor = Grey(0.2f);
            main._hitObjCoolDown = 1;
            AIBasicMove move = obj.AddComponent<AIBasicMove>();
            move.speed = 1.5f;
            move.colDepth = 0.1f;
            // Ground plus crusher heads, (1 << 8) | (1 << 10) = 1280.
            move.mask = (1 << ground) | (1 << crusherLayer);
            move._bumpWait = 0.5f;
            move._stunTime = 1;
            AIGetHit hit = obj.AddComponent<AIGetHit>();
            hit.side = new Vector2(4, 3);
            hit.up = new Vector2(1, 6);
            hit.down = new Vector2(1, -4);
            hit.weak = new Vector2(5, 3);
            hit.weakUp = new Vector2(1, 7);
            hit.strong = new Vector2(8, 4);
            hit.strongUp = new Vector2(2, 10);
            hit.bump = new Vector2(3, 2);
            hit.smallBump = new Vector2(1, 1);
            AICrushCheck crush = obj.AddComponent<AICrushCheck>();
            // A normal of 270 points down, so it matches contacts with a surface above; each
            // filter accepts 10 degrees either side, here 260 to 280, and 90 matches a surface
            // below.
            crush.topCrushF = Filter(1 << crusherLayer, 270);
            crush.bottomCrushF = Filter(1 << crusherLayer, 90);
            crush.groundAbove = Filter(1 << ground, 270);
            crush.groundBelow = Filter(1 << ground, 90);
            // A 0.9 trigger on the hazard layer, like the spike points, deals 1 damage with hit
            // force 5.
            GameObject trigger = Child(obj, "EnemyTrigger", "EnemyTrigger", hazard, 0, 0);
            Box(trigger, 0.9f, 0.9f, true);
            Damage(trigger, 1, 5, 0.5f);
            GameObject burst = Child(obj, "Burst", "Untagged", 0, 0, 0);
            burst.AddComponent<ParticleSystem>();
            burst.AddComponent<ParticleScript>();
            return obj;
        }

        static GameObject Player()
        {
            GameObject obj = Prefab("Player", "Player", playerLayer, Color.white);
            obj.AddComponent<Rigidbody2D>();
            Controller c = obj.AddComponent<Controller>();
            c._lookDownTime = 0.5f;
            c.redCooldownTime = 0.3f;
            c.minChargeTime = 0.2f;
            c.chargeAttackTime = 0.8f;
            c._attackCooler = 0.3f;
            c.invincibleTime = 1;
            c.startingHealth = 3;
            c.hitForceXMod = 0.5f;
            c._speed = 8;
            c._walkSpeed = 5;
            c._slowMod = 1.5f;
            c.minSpeed = 0.1f;
            c.webSlowMod = 2;
            c.stunSlowMod = 1.1f;
            c.wallSlideSpeed = -2;
            c.fullCoyote = 0.1f;
            c.jumpForce = 7;
            c.wallJumpForce = 6;
            c._wallJumpCooler = 0.3f;
            c._leftWallCooler = 0.15f;
            c._rightWallCooler = 0.15f;
            // Standing counts on blocks and crusher heads; webMask instead adds the web points so
            // a web can attach near a block.
            c.groundMask = (1 << ground) | (1 << crusherLayer);
            c.webMask = (1 << ground) | (1 << webLayer);
            c.webPrefab = web;
            c.webWidth = 0.1f;
            c.fallSpeed = -12;
            c.snapZone = 0.5f;
            // A normal of 0 points right, which means a wall to the player's left; 180 means a
            // wall to the right.
            c.levelLeft = Filter(1 << ground, 0);
            c.levelRight = Filter(1 << ground, 180);
            c.groundBelow = Filter(1 << ground, 90);
            c.groundAbove = Filter(1 << ground, 270);
            c.topCrushF = Filter(1 << crusherLayer, 270);
            c.bottomCrushF = Filter(1 << crusherLayer, 90);
            c.minForce = 5;
            c.maxForce = 20;
            c.colDepth = 0.1f;
            c.facingRight = true;

            GameObject body = Child(obj, "Body", "Player", playerLayer, 0, 0);
            // Five points with the last repeating the first close the edge into a 0.8 by 0.8
            // square.
            body.AddComponent<EdgeCollider2D>().points = new[]
            {
                new Vector2(-0.4f, -0.4f), new Vector2(0.4f, -0.4f), new Vector2(0.4f, 0.4f), new Vector2(-0.4f, 0.4f), new Vector2(-0.4f, -0.4f),
            };
            // The hurtbox is a 0.9 trigger, slightly larger than the 0.8 body.
            GameObject hurtbox = Child(obj, "Hurtbox", "Player", playerTriggers, 0, 0);
            Box(hurtbox, 0.9f, 0.9f, true);
            hurtbox.AddComponent<PlayerCollisionCheck>();

            GameObject club = Child(obj, "Club", "Untagged", playerTriggers, 0, 0);
            club.AddComponent<SpriteRenderer>();
            club.AddComponent<ClubAnimScript>();
            GameObject hitbox = Child(club, "Hitbox", "Weapon", playerTriggers, 0.7f, 0);
            // Starts disabled; each swing enables it on its first entry and disables it again
            // later.
            Box(hitbox, 0.8f, 0.8f, true).enabled = false;
            WeaponScript weapon = hitbox.AddComponent<WeaponScript>();
            weapon.weakAttackDamage = 1;
            weapon.strongAttackDamage = 2;
            Animator anim = club.AddComponent<Animator>();
            // Side and charge swings put the hitbox 0.7 in front, up swings 0.8 above and the down
            // swing 0.8 below.
            anim.clips["SideAttack"] = Swing("Side", 0.7f, 0);
            anim.clips["UpAttack"] = Swing("Up", 0, 0.8f);
            anim.clips["DownAttack"] = Swing("Down", 0, -0.8f);
            anim.clips["WeakChargeAttack"] = Swing("Weak", 0.7f, 0);
            anim.clips["WeakUpChargeAttack"] = Swing("WeakUp", 0, 0.8f);
            anim.clips["StrongChargeAttack"] = Swing("Strong", 0.7f, 0);
            anim.clips["StrongUpChargeAttack"] = Swing("StrongUp", 0, 0.8f);
            c.club = club;

            Child(obj, "Particles", "Untagged", 0, 0, 0).AddComponent<ParticleSystem>();
            return obj;
        }

        /// <summary>
        /// A swing of the club: its attack name, the hitbox on at (x, y) for a few frames, then off, and
        /// the end of the attack.
        /// </summary>
        static Action<Animator>[] Swing(string type, float x, float y)
        {
            // Seven entries: entry 0 names the attack, moves the hitbox and enables it, entries 1
            // to 4 do nothing, entry 5 disables the hitbox and entry 6 ends the attack.
            return new Action<Animator>[]
            {
                a =>
                {
                    a.GetComponent<ClubAnimScript>().AttackType(type);
                    // The club itself has no BoxCollider2D, so the one found is the hitbox child.
                    BoxCollider2D box = a.GetComponentInChildren<BoxCollider2D>();
                    box.transform.localPosition = new Vector3(x, y, 0);
                    box.enabled = true;
                },
                null, null, null, null,
                a => a.GetComponentInChildren<BoxCollider2D>().enabled = false,
                a => a.GetComponent<ClubAnimScript>().Attacking(),
            };
        }

        /// <summary>
        /// A room of CanTrap markers, rows from the top: '#' a plain marker, 'w' wall, 's' spikes, 'e' enemy,
        /// 'c' the bottom of a crusher whose top is the 't' above it, '.' air.
        /// </summary>
        static GameObject Room(string size, params string[] rows)
        {
            // The tag is the size string, e.g. "5x5", which Program also counts.
            GameObject room = Engine.Prefab(new GameObject("Room" + size) { tag = size });
            TrapGen gen = room.AddComponent<TrapGen>();
            gen.roomTrapChance = 50;
            gen.topCrusherObj = topCrusher;
            gen.bottomCrusherObj = bottomCrusher;
            gen.spikeObj = spikes;
            gen.crusherParentObj = crushParent;
            gen.softBlock = softBlock;
            gen.normalBlock = normalBlock;
            gen.hardBlock = hardBlock;
            gen.crackedSoftBlock = crackedSoftBlock;
            gen.crackedNormalBlock = crackedNormalBlock;
            gen.crackedHardBlock = crackedHardBlock;
            gen.wallBlock = wall;
            gen.grub = grub;
            // Centres the grid: with 5 rows half = 2, so columns 0 to 4 map to x -2 to 2 and row 0
            // to y 2; with 10 rows half = 4.5.
            float half = (rows.Length - 1) / 2f;
            // Walks column by column, top to bottom, so a 't' is always seen before a 'c' below it
            // in the same column.
            for (int col = 0; col < rows.Length; col++)
            {
                // Reset per column, so a 'c' never pairs with a 't' from another column; a 'c'
                // with no 't' above gets null.
                GameObject top = null;
                for (int row = 0; row < rows.Length; row++)
                {
                    char kind = rows[row][col];
                    if (kind == '.')
                    {
                        continue;
                    }
                    // Every character except '.' makes a marker; '#' and 't' set no flag.
                    GameObject spot = Child(room, "Marker", "Untagged", marker, col - half, half - row);
                    Box(spot, 1, 1, true);
                    CanTrap trap = spot.AddComponent<CanTrap>();
                    trap.wall = kind == 'w';
                    trap.spikeTrap = kind == 's';
                    trap.enemy = kind == 'e';
                    // 'e' sets both enemy and grub.
                    trap.grub = kind == 'e';
                    trap.crusherTrap = kind == 'c';
                    trap.otherCrusher = kind == 'c' ? top : null;
                    // Only a 't' replaces the remembered top; for roomA column 2, the 't' at (0,
                    // 2) becomes otherCrusher of the 'c' at (0, -2).
                    top = kind == 't' ? spot : top;
                }
            }
            return room;
        }

        /// <summary>A solid 5x5 chunk of one block.</summary>
        static GameObject Chunk(GameObject block)
        {
            // Named after the block, e.g. "SolidNormalBlock".
            GameObject chunk = Engine.Prefab(new GameObject("Solid" + block.name));
            for (int i = 0; i < 25; i++)
            {
                // i % 5 - 2 gives x -2 to 2 and 2 - i / 5 gives y 2 to -2; e.g. i = 7 is x = 0, y
                // = 1.
                GameObject copy = Put(block, i % 5 - 2, 2 - i / 5);
                copy.transform.SetParent(chunk.transform);
            }
            return chunk;
        }
    }
}
