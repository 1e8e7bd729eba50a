using System.Linq;
using Fenrirex.BulletML;
using Fenrirex.Steredenn;
using UnityEngine;

/// <summary>
/// The Game scene's pieces that enemies need, built as the scene and the prefabs hold them: the main camera, the
/// BulletML manager with its bullet bank and BulletLinkScript, the player's object, and enemies (the banks are
/// BanksScene's).
/// </summary>
public static class EnemyBuilder
{
    public static void Camera()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();
    }

    /// <summary>The manager with one bullet prefab (BulletScript and ShotScript) per name, the first as default.</summary>
    public static BulletManagerScript BulletManager(params string[] bulletNames)
    {
        var go = new GameObject("BulletML");
        go.SetActive(false);
        var manager = go.AddComponent<BulletManagerScript>();
        foreach (string name in bulletNames)
        {
            var prefab = Engine.Prefab(new GameObject(name));
            manager.bullets.Add(prefab.AddComponent<BulletScript>());
            prefab.AddComponent<ShotScript>();
        }
        go.AddComponent<BulletLinkScript>();
        go.SetActive(true);
        return manager;
    }

    public static GameObject Player(Vector3 position)
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = position;
        player.AddComponent<HealthScript>();
        player.AddComponent<PlayerScript>();
        new GameObject("Players").AddComponent<PlayerManagerScript>();
        return player;
    }

    /// <summary>A standing SimpleEnemyScript ship with a "gun" child that fires the pattern.</summary>
    public static SimpleEnemyScript SimpleEnemy(Vector3 position, string pattern)
    {
        GameServices.AnalyticsService = new AnalyticsSteam();
        var enemy = new GameObject("Enemy") { tag = "Enemy" };
        enemy.SetActive(false);
        enemy.transform.position = position;
        var gun = new GameObject("gun");
        gun.transform.parent = enemy.transform;
        gun.transform.localPosition = Vector3.zero;
        gun.AddComponent<BulletSourceScript>().xmlFile = new TextAsset(pattern);
        enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<SimpleAnimator>();
        enemy.AddComponent<MoveScript>().speed = 0f;
        var script = enemy.AddComponent<SimpleEnemyScript>();
        enemy.SetActive(true);
        return script;
    }

    /// <summary>A step of a path: the move, then the pause; attacking on the way and/or during the pause.</summary>
    public static PatternPoint Point(float x, float y, float pause = 0f, bool attackMoving = false, bool attackPaused = false)
    {
        return new PatternPoint { relativePosition = new Vector2(x, y), pauseDuration = pause, attackWhileMoving = attackMoving, attackOnPause = attackPaused };
    }

    /// <summary>
    /// An EnemyScript ship as its prefab holds it (tag "Enemy", box collider, points, health, behavior), placed at the
    /// position of its wave element, following the path at speed; with a pattern, a "gun" child fires it.
    /// </summary>
    public static T PathEnemy<T>(string name, Vector3 position, float hp, float speed, string pattern, params PatternPoint[] path) where T : EnemyScript
    {
        GameObject prefab = PlayerScene.Prefab(name, "Enemy");
        prefab.transform.position = position;
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<SimpleAnimator>();
        prefab.AddComponent<BoxCollider2D>();
        prefab.AddComponent<ScoreValues>().points = 50;
        HealthScript health = prefab.AddComponent<HealthScript>();
        health.hp = hp;
        health.effects = new HealthDamageEffects[0];
        BehaviorScript behavior = prefab.AddComponent<BehaviorScript>();
        behavior.speed = speed;
        behavior.behavior = new EntityBehavior { points = path.ToList() };
        if (pattern != null)
        {
            PlayerScene.Prefab("gun", "Enemy", prefab).AddComponent<BulletSourceScript>().xmlFile = new TextAsset(pattern);
        }
        return prefab.AddComponent<T>();
    }

    public static GameObject PathEnemy(string name, Vector3 position, float hp, float speed, params PatternPoint[] path)
    {
        return PathEnemy<EnemyScript>(name, position, hp, speed, null, path).gameObject;
    }

    /// <summary>The enemies bank's cargo: a CargoScript crossing the screen from the right, dropping nothing.</summary>
    public static EnemyType Cargo(string name, ShipEnum ship)
    {
        CargoScript cargo = PathEnemy<CargoScript>(name, Vector3.zero, 5f, 20f, null, Point(-30f, 0f));
        cargo.dropSources = new CargoDrop[0];
        EnemyType type = cargo.gameObject.AddComponent<EnemyType>();
        type.shipType = ship;
        return type;
    }

    /// <summary>
    /// A boss prefab: a PathEnemy (its name the ship's) coming in along the path at speed 3, with its EnemyType, its
    /// phases and its own "gun" source. Parts are added with Part.
    /// </summary>
    public static T Boss<T>(ShipEnum ship, Vector3 position, float hp, CombatPhase[] phases, params PatternPoint[] path) where T : BossScript
    {
        T boss = PathEnemy<T>(ship.ToString(), position, hp, 3f, null, path);
        boss.gameObject.AddComponent<EnemyType>().shipType = ship;
        PlayerScene.Prefab("gun", "Enemy", boss.gameObject).AddComponent<BulletSourceScript>();
        boss.phases = phases;
        return boss;
    }

    /// <summary>
    /// A part of the boss prefab at the local position, as its prefab holds it: tag "Enemy", sprite, animator (with an
    /// "open" clip), box collider, health, a "gun" source and the P script with its reactions.
    /// </summary>
    public static P Part<P>(BossScript boss, string name, Vector2 local, float hp, params BossPartTriggerReaction[] reactions) where P : BossPartScript
    {
        GameObject part = PlayerScene.Prefab(name, "Enemy", boss.gameObject);
        part.transform.localPosition = local;
        part.AddComponent<SpriteRenderer>();
        part.AddComponent<SimpleAnimator>().clips = new[] { new SimpleAnimation { name = "open", frames = new Sprite[30], frameRate = 10f } };
        part.AddComponent<BoxCollider2D>();
        HealthScript health = part.AddComponent<HealthScript>();
        health.hp = hp;
        health.effects = new HealthDamageEffects[0];
        PlayerScene.Prefab("gun", "Enemy", part).AddComponent<BulletSourceScript>();
        P script = part.AddComponent<P>();
        script.reactions = reactions;
        script.displayWarningIfEffectIsMissing = false;
        return script;
    }

    public static BossPartTriggerReaction React(string phase, bool collider = true, string animation = null, TextAsset pattern = null)
    {
        return new BossPartTriggerReaction { phase = phase, colliderEnabled = collider, animation = animation, bulletML = pattern };
    }

    public static CombatPhase Phase(string name, params CombatPhaseChange[] changes)
    {
        return new CombatPhase { phaseName = name, changes = changes };
    }

    public static CombatPhaseChange Change(CombatPhaseChangeMode mode, string next, float duration = 0f, float probability = 1f)
    {
        return new CombatPhaseChange { changeMode = mode, nextPhaseName = next, duration = duration, changeProbability = probability };
    }
}
