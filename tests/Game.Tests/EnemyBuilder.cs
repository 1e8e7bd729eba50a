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
}
