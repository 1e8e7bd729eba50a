using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fenrirex;
using Fenrirex.Steredenn;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// The Game scene as the player ship needs it, built as the engine would load it: the boot scene first (MenuScene.Boot:
/// save, sounds, language), the run's weapons set by the menu (LevelGeneratorParameters), then the scene's objects and
/// the player prefab (tag "Player", HealthScript, DamageOnCollisionWithUpgradeScript, EffectsOnDeath, PlayerScript,
/// the mini shield and laser shield children), the banks (WeaponBank: SMG, Shotgun, Laser, MachineGun;
/// SpecialEffectsBank: Explosion, Impact (pooled), ExplosionMedium-01, ContactShockwave, bonus), the camera with its
/// analog-TV and radial blur effects (off), the scrolling layer, the score, the upgrades list, the supply
/// (BonusDropScript), the targeter, the rumbler, the scene changer and the GameUI (BuildGameUI). The keyboard device built from
/// PlayerKeyboardProfile drives the ship (arrows move, X shoots, C swaps, Space picks, P pauses).
/// </summary>
public static class PlayerScene
{
    public const float Step = 1f / 60f;

    static readonly string dataPath = Directory.CreateTempSubdirectory("game-scene").FullName;

    public static PlayerScript Player { get; private set; }

    public static UnityInputDevice Keyboard { get; private set; }

    public static ScoreScript Score { get; private set; }

    public static WeaponWidget WeaponView { get; private set; }

    public static PausePanel Pause { get; private set; }

    /// <summary>Boots, sets the run's weapons (SMG and weapon2) and loads the Game scene (plus what rest adds); the ship has started.</summary>
    public static PlayerScript Load(WeaponEnum weapon2 = WeaponEnum.None, Action rest = null)
    {
        MenuScene.Boot(dataPath);
        LevelGeneratorParameters.SetGameParameters(0, 1, false, false, WeaponEnum.SMG, weapon2, true, false, null);
        Engine.Frame(Step);

        Register(rest);
        SceneManager.LoadScene("Game");
        return Drive();
    }

    /// <summary>Registers the Game scene (or another scene with the same objects): these objects, then what rest adds.</summary>
    public static void Register(Action rest = null, string scene = "Game")
    {
        Engine.RegisterScene(scene, () =>
        {
            Build();
            rest?.Invoke();
        });
    }

    /// <summary>Once the Game scene is loaded: the keyboard drives the ship, which has started after one frame.</summary>
    public static PlayerScript Drive()
    {
        Player = Object.FindObjectOfType<PlayerScript>();
        Score = Object.FindObjectOfType<ScoreScript>();
        Keyboard = new UnityInputDevice(new PlayerKeyboardProfile());
        InputManager.AttachDevice(Keyboard);
        Player.InputDevice = Keyboard;
        Engine.Frame(Step);
        return Player;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(Step);
        }
    }

    /// <summary>Presses the key, runs the frames, releases it and runs one more frame.</summary>
    public static void Hold(KeyCode key, int frames)
    {
        Engine.PressKey(key);
        Frames(frames);
        Engine.ReleaseKey(key);
        Frames(1);
    }

    /// <summary>An enemy as its prefab holds it: tag "Enemy", a box collider, points, contact damage, health.</summary>
    public static HealthScript Enemy(Vector3 position, float hp, int points)
    {
        GameObject prefab = Prefab("Enemy", "Enemy");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<BoxCollider2D>();
        prefab.AddComponent<ScoreValues>().points = points;
        prefab.AddComponent<DamageOnCollisionScript>();
        HealthScript health = prefab.AddComponent<HealthScript>();
        health.hp = hp;
        health.effects = new HealthDamageEffects[0];
        return Spawn(prefab, position).GetComponent<HealthScript>();
    }

    /// <summary>An enemy bullet (tag "Enemy") standing still at the position.</summary>
    public static ShotScript EnemyShot(Vector3 position, float damage)
    {
        GameObject prefab = Prefab("EnemyBullet", "Enemy");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<CircleCollider2D>().isTrigger = true;
        ShotScript shot = prefab.AddComponent<ShotScript>();
        shot.damage = damage;
        return Spawn(prefab, position).GetComponent<ShotScript>();
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position)
    {
        GameObject go = Object.Instantiate(prefab);
        go.transform.position = position;
        return go;
    }

    /// <summary>A new object out of the scene (an asset): its components wake only in its copies.</summary>
    public static GameObject Prefab(string name, string tag, GameObject parent = null)
    {
        var go = new GameObject(name) { tag = tag };
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        else
        {
            Engine.Prefab(go);
        }
        return go;
    }

    static void Build()
    {
        new GameObject("InControl").AddComponent<InControlManager>();

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraAspectRatio>();
        camera.AddComponent<PixelPerfectCamera>();
        camera.AddComponent<CC_AnalogTV>().enabled = false;
        camera.AddComponent<CC_RadialBlur>().enabled = false;

        var uiRoot = new GameObject("UI Root");
        var uiCamera = new GameObject("Camera");
        uiCamera.transform.parent = uiRoot.transform;
        uiCamera.AddComponent<Camera>();
        uiCamera.AddComponent<UICamera>();
        uiCamera.AddComponent<InControlNGUI>();

        new GameObject("Scrolling").AddComponent<LogicalScrollingScript>().speed = 0f;
        new GameObject("Score").AddComponent<ScoreScript>();
        new GameObject("Targeter").AddComponent<EnemyTargeter>();
        new GameObject("Players").AddComponent<PlayerManagerScript>();
        new GameObject("Rumbler").AddComponent<Rumbler>();
        new GameObject("Upgrades").AddComponent<UpgradesListScript>();
        new GameObject("Supply").AddComponent<BonusDropScript>();
        new GameObject("SceneChanger").AddComponent<MenuChangeSceneScript>();

        BuildBanks();
        BuildGameUI(uiRoot);
        BuildPlayer();
    }

    /// <summary>The scene's banks (also the menu's weapons); called inside a scene's build.</summary>
    public static void BuildBanks()
    {
        GameObject bullet = Prefab("Bullet", "Player");
        bullet.AddComponent<SpriteRenderer>();
        bullet.AddComponent<CircleCollider2D>().isTrigger = true;
        bullet.AddComponent<Rigidbody2D>();
        ShotScript shot = bullet.AddComponent<ShotScript>();
        shot.timeToLiveInSeconds = 1f;
        shot.impactEffect = "Impact";
        MoveScript move = bullet.AddComponent<MoveScript>();
        move.speed = 12f;
        move.direction = new Vector2(1f, 0f);

        var weapons = new GameObject("Weapons").AddComponent<WeaponBank>();
        weapons.dataName = "Weapons";
        weapons.sources = new List<WeaponScript>
        {
            Weapon("SMG", WeaponEnum.SMG, WeaponClass.Bullets, WeaponChassis.Bullets, bullet, 0.1f, 1, false),
            Weapon("Shotgun", WeaponEnum.Shotgun, WeaponClass.Bullets, WeaponChassis.Heavy, bullet, 0.5f, 5, true),
            Weapon("Laser", WeaponEnum.Laser, WeaponClass.Energy, WeaponChassis.Energy, bullet, 0.2f, 1, false),
            Weapon("MachineGun", WeaponEnum.MachineGun, WeaponClass.Bullets, WeaponChassis.Bullets, bullet, 0.1f, 1, false),
        };

        var effects = new GameObject("Effects").AddComponent<SpecialEffectsBank>();
        effects.dataName = "Effects";
        effects.sources = new List<SpecialEffectScript>
        {
            Effect("Explosion", false), Effect("Impact", true), Effect("ExplosionMedium-01", false), Effect("ContactShockwave", false), Bonus()
        };
    }

    /// <summary>A launcher weapon: the weapon on its object, one launcher child shooting the shot prefab.</summary>
    static WeaponScript Weapon(string name, WeaponEnum value, WeaponClass weaponClass, WeaponChassis chassis, GameObject shot, float rate, int count, bool oneShotPerPress)
    {
        GameObject prefab = Prefab(name, "Player");
        LauncherWeaponScript weapon = prefab.AddComponent<LauncherWeaponScript>();
        weapon.weapon = value;
        weapon.weaponClass = weaponClass;
        weapon.chassis = chassis;
        weapon.shortName = name;
        weapon.displayName = name;
        weapon.oneShotPerPress = oneShotPerPress;

        LauncherScript launcher = Prefab("Cannon", "Player", prefab).AddComponent<LauncherScript>();
        launcher.shotPrefab = shot;
        launcher.shootingRate = rate;
        launcher.count = count;
        launcher.dispersionAngle = count > 1 ? 30f : 0f;
        return weapon;
    }

    /// <summary>A flamethrower's shot prefab (a trigger circle), carrying its weapon as the launcher sets it.</summary>
    public static FlamethrowerShot FlameShot()
    {
        GameObject flame = Prefab("Flame", "Player");
        flame.AddComponent<CircleCollider2D>().isTrigger = true;
        flame.AddComponent<SpriteRenderer>();
        FlamethrowerShot shot = flame.AddComponent<FlamethrowerShot>();
        shot.weapon = WeaponEnum.Flamethrower;
        return shot;
    }

    /// <summary>An effect that plays three frames and ends.</summary>
    public static SpecialEffectScript Effect(string name, bool pooled)
    {
        GameObject prefab = Prefab(name, "Untagged");
        prefab.AddComponent<SpriteRenderer>();
        SimpleAnimator animator = prefab.AddComponent<SimpleAnimator>();
        animator.destroyAtEnd = true;
        animator.defaultAnimation = new SimpleAnimation { name = "default", frames = new Sprite[3], frameRate = 30f };
        SpecialEffectScript effect = prefab.AddComponent<SpecialEffectScript>();
        effect.enablePooling = pooled;
        effect.poolCapacity = 3;
        return effect;
    }

    /// <summary>The weapon bonus a cargo drops ("bonus" effect), with its pop-up widget.</summary>
    static SpecialEffectScript Bonus()
    {
        GameObject widget = Prefab("BonusWidget", "Untagged");
        GameObject label = Prefab("Label", "Untagged", widget);
        GameObject holo = Prefab("Holo", "Untagged", widget);
        label.AddComponent<TweenAlpha>();
        holo.AddComponent<TweenScale>();
        BonusWidget view = widget.AddComponent<BonusWidget>();
        view.label = label.AddComponent<UILabel>();
        view.holo = holo.AddComponent<UI2DSprite>();

        GameObject prefab = Prefab("bonus", "Untagged");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<CircleCollider2D>().isTrigger = true;
        prefab.AddComponent<SimpleAnimator>();
        prefab.AddComponent<BonusScript>().panelPrefab = view;
        return prefab.AddComponent<SpecialEffectScript>();
    }

    /// <summary>An animator whose clips play three frames at 30 fps.</summary>
    public static SimpleAnimator Animator(GameObject go, params string[] clips)
    {
        SimpleAnimator animator = go.AddComponent<SimpleAnimator>();
        animator.clips = System.Array.ConvertAll(clips, name => new SimpleAnimation { name = name, frames = new Sprite[3], frameRate = 30f });
        return animator;
    }

    /// <summary>The upgrade pickup's prefab, with its widget prefab.</summary>
    public static UpgradePickableScript UpgradePrefab()
    {
        GameObject widget = Prefab("UpgradeWidget", "Untagged");
        widget.AddComponent<UIWidget>();
        UpgradeWidget view = widget.AddComponent<UpgradeWidget>();
        view.upgradeLabel = Prefab("Label", "Untagged", widget).AddComponent<UILabel>();
        GameObject holo = Prefab("Holo", "Untagged", widget);
        view.holoSprite = holo.AddComponent<UI2DSprite>();
        view.holoScale = holo.AddComponent<TweenScale>();
        view.leftGradient = Prefab("Left", "Untagged", widget).AddComponent<UI2DSprite>();
        view.rightGradient = Prefab("Right", "Untagged", widget).AddComponent<UI2DSprite>();

        GameObject prefab = Prefab("Upgrade", "Untagged");
        prefab.AddComponent<SpriteRenderer>();
        prefab.AddComponent<CircleCollider2D>().isTrigger = true;
        Animator(prefab, "load", "loaded", "pickstart", "pickend", "end");
        string[] tints = { "offense", "defense", "tech", "score", "bots", "bullets", "contact", "energy", "heavy", "shield", "weapon" };
        prefab.AddComponent<TintScript>().tints = tints.Select(id => new Tint { id = id, material = new Material() }).ToArray();
        UpgradePickableScript pickable = prefab.AddComponent<UpgradePickableScript>();
        pickable.panelPrefab = view;
        return pickable;
    }

    /// <summary>An upgrade pickup as the level generator offers it (Pickable, opened), with its widget prefab.</summary>
    public static UpgradePickableScript Pickable(UpgradeType type, Vector3 position)
    {
        UpgradePickableScript pickable = Spawn(UpgradePrefab().gameObject, position).GetComponent<UpgradePickableScript>();
        pickable.upgrade = new Upgrade(type, Upgrade.GetDefaultValue(type));
        pickable.Pickable = true;
        pickable.Open();
        return pickable;
    }

    /// <summary>
    /// The GameUI as the scene holds it: the HUD's blocks (health cells, weapon slots, score and wave score with their
    /// banners), the timers, the bonus parent, the warning bands, the level starter, the victory, the pause panel
    /// (hidden) and the cinema list (score and weapons).
    /// </summary>
    static void BuildGameUI(GameObject uiRoot)
    {
        GameObject ui = Child<UIWidget>(uiRoot, "GameUI").gameObject;
        GameUI gameUI = ui.AddComponent<GameUI>();
        GameUIHUDWidget hud = gameUI.hudView = Child<GameUIHUDWidget>(ui, "HUD");

        hud.healthBlock = Block(hud.gameObject, "Health");
        HealthWidget health = Child<HealthWidget>(hud.healthBlock.gameObject, "Cells");
        health.gameObject.AddComponent<TweenScale>().from = new Vector3(1.2f, 1.2f, 1f);
        health.grid = Child<UIWidget>(health.gameObject, "Grid");
        for (int i = 0; i < 10; i++)
        {
            Child<UISprite>(health.grid.gameObject, "Cell" + i);
        }

        hud.cooldownBlock = Block(hud.gameObject, "Cooldown");
        hud.firstWeaponBlock = Block(hud.gameObject, "Weapon1");
        hud.secondWeaponBlock = Block(hud.gameObject, "Weapon2");
        WeaponView = Child<WeaponWidget>(hud.gameObject, "Weapons");
        WeaponView.primarySlot = Slot(hud.firstWeaponBlock.gameObject);
        WeaponView.secondarySlot = Slot(hud.secondWeaponBlock.gameObject);
        gameUI.hudWeaponView = WeaponView;

        hud.globalScoreBlock = Block(hud.gameObject, "Score");
        hud.waveScoreBlock = Block(hud.gameObject, "WaveScore");
        GameUIScoreWidget score = gameUI.scoreView = Child<GameUIScoreWidget>(hud.gameObject, "ScoreView");
        score.scoreView = hud.globalScoreBlock.GetComponent<UIWidget>();
        score.scoreLabel = Child<UILabel>(score.scoreView.gameObject, "Label");
        score.waveView = hud.waveScoreBlock.GetComponent<UIWidget>();
        score.waveScoreLabel = Child<UILabel>(score.waveView.gameObject, "Label");
        score.waveScoreScale = score.waveScoreLabel.gameObject.AddComponent<TweenScale>();
        score.waveMultiplierLabel = Child<UILabel>(score.waveView.gameObject, "Multiplier");
        score.firstTagSprite = Child<UISprite>(score.waveView.gameObject, "Tag1");
        score.firstTagScale = score.firstTagSprite.gameObject.AddComponent<TweenScale>();
        score.secondTagSprite = Child<UISprite>(score.waveView.gameObject, "Tag2");
        score.secondTagScale = score.secondTagSprite.gameObject.AddComponent<TweenScale>();
        score.eventWidget = Child<GameUIEventWidget>(score.gameObject, "Event");
        score.eventWidget.view = Child<UIWidget>(score.eventWidget.gameObject, "View");
        score.eventWidget.block = Block(score.eventWidget.view.gameObject, "Block");
        score.eventWidget.typeLabel = Child<UILabel>(score.eventWidget.view.gameObject, "Type");
        score.eventWidget.bonusLabel = Child<UILabel>(score.eventWidget.view.gameObject, "Bonus");
        score.typeWidget = Child<GameUITypeWidget>(score.gameObject, "Type");
        score.typeWidget.block = Block(score.typeWidget.gameObject, "Block");
        score.typeWidget.typeLabel = Child<UILabel>(score.typeWidget.gameObject, "Label");
        gameUI.hideInCinema = new List<GameObject> { score.gameObject, WeaponView.gameObject };

        gameUI.timersView = Child<UIWidget>(ui, "Timers").gameObject;
        gameUI.timerLabel = Child<UILabel>(gameUI.timersView, "Label");
        gameUI.bonusWidgetParent = Child<UIWidget>(ui, "Bonuses").transform;

        WarningWidget warning = gameUI.warningPanel = Child<WarningWidget>(ui, "Warning");
        warning.topBand = Child<UISprite>(warning.gameObject, "Top");
        warning.bottomBand = Child<UISprite>(warning.gameObject, "Bottom");
        warning.titleBand = Child<UISprite>(warning.gameObject, "Title");
        warning.titleBand.gameObject.AddComponent<TweenScale>().from = new Vector3(1f, 0f, 1f);
        GameObject titles = Child<UITable>(warning.gameObject, "Titles").gameObject;
        warning.h1 = Child<UILabel>(titles, "H1");
        warning.h2 = Child<UILabel>(titles, "H2");
        warning.h3 = Child<UILabel>(titles, "H3");

        GameUIStarterWidget starter = gameUI.starterView = Child<GameUIStarterWidget>(ui, "Starter");
        starter.labelTitle = Child<UILabel>(starter.gameObject, "Title");
        starter.labelSubtitle = Child<UILabel>(starter.gameObject, "Subtitle");
        foreach (UILabel label in new[] { starter.labelTitle, starter.labelSubtitle })
        {
            label.gameObject.AddComponent<TweenAlpha>().enabled = false;
        }
        starter.gameObject.SetActive(false);

        VictoryWidget victory = gameUI.victoryWidget = Child<VictoryWidget>(ui, "Victory");
        victory.textLabel = Child<UILabel>(victory.gameObject, "Text");
        victory.textLabel.text = "Mission complete!";
        victory.fadeScreenSprite = Child<UISprite>(victory.gameObject, "Fade");

        Pause = BuildPause(ui);
        gameUI.pausePanel = Pause.gameObject;
    }

    /// <summary>The pause panel: the overlay, the label, the four buttons sliding in (Resume selected), the upgrades by class.</summary>
    static PausePanel BuildPause(GameObject ui)
    {
        PausePanel pause = MenuScene.Panel<PausePanel>("Pause", ui.transform);
        pause.root = pause.gameObject;
        pause.pauseLabel.gameObject.AddComponent<TweenAlpha>().from = 0f;
        Buttons(pause.resumeButton, pause.restartButton, pause.settingsButton, pause.menuButton);

        pause.overlayPanel = MenuScene.Overlay(ui.transform);

        pause.settingsPanel = MenuScene.Panel<SettingsPanel>("Settings", ui.transform);
        pause.settingsPanel.gameObject.SetActive(false);

        UpgradesHUDWidget upgrades = pause.upgrades = MenuScene.Panel<UpgradesHUDWidget>("Upgrades", pause.transform);
        upgrades.upgradesContainer = upgrades.gameObject;
        upgrades.gameObject.AddComponent<UIWidget>();
        upgrades.upgradesAlpha = upgrades.gameObject.AddComponent<TweenAlpha>();
        upgrades.upgradesAlpha.from = 0f;
        return pause;
    }

    /// <summary>A panel's buttons as its prefab holds them: sliding in, linked top to bottom, the first one selected.</summary>
    public static void Buttons(params UIWidget[] buttons)
    {
        NavigationWidget above = null;
        foreach (UIWidget button in buttons)
        {
            button.gameObject.AddComponent<UIButton>();
            button.gameObject.AddComponent<TweenDeltaPosition>();
            var nav = button.gameObject.AddComponent<NavigationWidget>();
            nav.startSelected = above == null;
            nav.topButton = above;
            if (above != null)
            {
                above.bottomButton = nav;
            }
            above = nav;
        }
    }

    /// <summary>A HUD block: its widget and the bar sprite that unrolls.</summary>
    static GameUIBlockWidget Block(GameObject parent, string name)
    {
        UIWidget view = Child<UIWidget>(parent, name);
        Child<UI2DSprite>(view.gameObject, "Bar");
        return view.gameObject.AddComponent<GameUIBlockWidget>();
    }

    static WeaponSlotWidget Slot(GameObject block)
    {
        WeaponSlotWidget slot = Child<WeaponSlotWidget>(block, "Slot");
        slot.weaponName = Child<UILabel>(slot.gameObject, "Name");
        slot.categoryName = Child<UILabel>(slot.gameObject, "Category");
        slot.cooldownContainer = Child<UISprite>(slot.gameObject, "Cooldown");
        slot.cooldown = Child<UISprite>(slot.cooldownContainer.gameObject, "Bar");
        return slot;
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    static void BuildPlayer()
    {
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.position = new Vector3(-5f, 0f, 0f);
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.3f);
        player.AddComponent<Rigidbody2D>();

        HealthScript health = player.AddComponent<HealthScript>();
        health.hp = 3f;
        health.invincibleTimeInSeconds = 1f;
        health.effects = new HealthDamageEffects[0];

        DamageOnCollisionWithUpgradeScript contact = player.AddComponent<DamageOnCollisionWithUpgradeScript>();
        contact.damagesToOthers = 5;

        // The upgrades' shields: the mini shield bubble (its own body and trigger) and the laser shield.
        var bubble = new GameObject("Minishield") { tag = "Player" };
        bubble.transform.parent = player.transform;
        bubble.transform.localPosition = Vector3.zero;
        MinishieldScript minishield = bubble.AddComponent<MinishieldScript>();
        minishield.sprite = bubble.AddComponent<SpriteRenderer>();
        minishield.animator = Animator(bubble, "load", "hit", "reload");
        minishield.rbody2d = bubble.AddComponent<Rigidbody2D>();
        CircleCollider2D bubbleCollider = bubble.AddComponent<CircleCollider2D>();
        bubbleCollider.radius = 0.6f;
        bubbleCollider.isTrigger = true;
        minishield.collider2d = bubbleCollider;
        minishield.collisionScript = contact;
        var laser = new GameObject("LaserShield");
        laser.transform.parent = player.transform;
        laser.transform.localPosition = Vector3.zero;
        LaserInvincibilityScript laserShield = laser.AddComponent<LaserInvincibilityScript>();
        laserShield.laserShieldSprite = laser.AddComponent<SpriteRenderer>();
        laserShield.laserShieldAnimator = Animator(laser, "load", "hit");

        EffectsOnDeath effects = player.AddComponent<EffectsOnDeath>();
        effects.effects = new[] { new EffectOnDeath { name = "Explosion", minInstances = 1, maxInstances = 1 } };

        player.AddComponent<PlayerScript>().startWeapon1 = WeaponEnum.SMG;
    }
}
