/*
 * Collects sound names as static string fields grouped by game area; the class has only fields and
 * does no lookup of its own. The UI group is static readonly and fixed once the type is
 * initialized, while every other field is a plain static that any code can reassign at runtime.
 * Many fields share a value, so they name the same sound.
 */
namespace Fenrirex.Steredenn
{
    /// <summary>
    /// 
    /// A list of usefull sounds
    /// 
    /// </summary>
    public class SoundsList
    {
        // UI

        public static readonly string UIButtonSelection = "i_btnClk";
        /// <summary>
        /// This UI group is readonly; UIButtonSelection above holds the same value as
        /// SettingsSoundTest further down.
        /// </summary>
        public static readonly string UIButtonClick = "i_btnValid";
        public static readonly string UIButtonBack = "i_btnRtn";
        public static readonly string UIButtonAnimation = "i_btnDock";
        public static readonly string UIToggleChecked = "i_menuBtnOn";
        public static readonly string UIPanelShow = "i_pannelIn";
        public static readonly string UIPanelHide = "i_pannelOut";

        public static readonly string UIWarningShowBands = "i_warningOn";
        /// <summary>
        /// TutorialMusicOff holds this same value.
        /// </summary>
        public static readonly string UIWarningHideBands = "i_warningOff";
        /// <summary>
        /// UIIntroStartText and UIIntroProductionText hold this same value, so all three fields
        /// name one sound; to change one of them alone, assign only that field.
        /// </summary>
        public static readonly string UIWarningShowText = "i_txtMission01";
        public static readonly string UIWarningHideText = "i_warningTxtOff";
        public static readonly string UIWarningCountdown = "i_warningCount";

        public static readonly string UIShowHUD = "i_glitch";
        public static readonly string UIGameStarterWarning = "introWarningEnd";
        public static readonly string UIWaveResult = "i_txtBottom";
        public static readonly string UIGameOverMessage = "i_messageBox";

        public static readonly string UIIntroShowCredits = "introSlideIn";
        public static readonly string UIIntroHideCredits = "introSlideOut";
        public static readonly string UIIntroStartText = "i_txtMission01";
        public static readonly string UIIntroProductionText = "i_txtMission01";
        /// <summary>
        /// This is the only UI field with this value.
        /// </summary>
        public static readonly string UIIntroNameText = "i_txtMission02";
        public static readonly string UIIntroLogo = "introSteredennLogo";

        // PLAYER

        public static string PlayerHurt = "p_impact";
        /// <summary>
        /// From here on the fields are not readonly, so a new value assigned at runtime is seen by
        /// every later reader.
        /// </summary>
        public static string PlayerDestroyed = "p_explo";
        public static string PlayerBoost = "p_engineOn";
        /// <summary>
        /// UpgradeTransformStart holds this same value.
        /// </summary>
        public static string PlayerTransform = "p_transform";
        public static string PlayerEmp = "p_emp";

        // SHIP COMMUNS

        public static string BossExplosion = "boss_explosion";
        public static string BossDestroyed = "boss_destroyed";
        public static string DestroyerLoad = "destroyer_transformIn";
        public static string DestroyerUnload = "destroyer_transformOut";
        /// <summary>
        /// BattleShipLaserStart holds this same value, so both name one sound.
        /// </summary>
        public static string DestroyerAttackStart = "destroyer_on";
        public static string DestroyerAttackLoop = "destroyer_lp";
        public static string DestroyerAttackStop = "destroyer_out";

        public static string Fire = "explosion_fire";

        public static string CarrierBossShockwaveLoad = "carrierMKI_Alarm";
        public static string CarrierBossShockwave = "carrierMKI_C";

        /// <summary>
        /// UpgradeTouched holds the same value as BonusHalo, and UpgradePicked the same as
        /// BonusPicked.
        /// </summary>
        public static string BonusHalo = "bonusHalo";
        public static string BonusPicked = "bonusHaloPickup";

        public static string UpgradeTouched = "bonusHalo";
        public static string UpgradeTransformStart = "p_transform";
        /// <summary>
        /// This is the only field with this value.
        /// </summary>
        public static string UpgradeTransformEnd = "pw_chargerLoad";
        public static string UpgradeFlashIn = "pw_ultralaserOn";
        public static string UpgradePicked = "bonusHaloPickup";

        public static string ShieldBlinkBlue = "p_shieldBlue";
        public static string ShieldBlinkRed = "p_shieldRed";
        public static string ShieldLoad = "p_shieldBleep";
        /// <summary>
        /// BoomerangPick holds this same value.
        /// </summary>
        public static string ShieldHeal = "p_shield";

        public static string HyperspaceEnter = "p_hyperspaceIn";
        public static string HyperspaceExit = "p_hyperspaceOut";

        // INTRO 1

        public static string IntroLaserScan = "introLaserScan";
        /// <summary>
        /// LaserPointerLaser holds this same value.
        /// </summary>
        public static string IntroLaser = "introLaser";
        public static string IntroLaserCut = "introLaserCut";
        public static string IntroAmbient = "ambIntro";
        public static string IntroReactor = "cargoReaktor";
        public static string IntroExplosion2 = "exploSmall";

        // INTRO 2

        public static string IntroPart2Ambient = "cargoAmb";
        /// <summary>
        /// Each field in this group holds a value used by no other field here.
        /// </summary>
        public static string IntroPart2Alarm = "cargoAlarm";
        public static string IntroPart2HangarOpen = "cargoDoor";
        public static string IntroPart2ShipRelease = "cargoRelease";

        // WEAPONS

        public static string WeaponDrillerHit = "pw_drillerHit";
        /// <summary>
        /// This value differs from that of SpyMineOn on the next line.
        /// </summary>
        public static string BombTrapOn = "bombtrap";
        public static string SpyMineOn = "spy_bomb";
        public static string BotsSearch = "pw_botsVo";
        public static string BotsDestruction = "pw_botsRelease";

        // ENEMIES

        public static string ShockerLoad = "shocker_A";
        public static string ShockerAttack = "shocker_B";
        /// <summary>
        /// SpyInvisibleOn and SpyInvisibleOff each hold a different value.
        /// </summary>
        public static string SpyInvisibleOn = "spy_on";
        public static string SpyInvisibleOff = "spy_stop";
        public static string ShielderShieldOn = "shielder_on";
        public static string ShielderShieldLoop = "shielder_lp";
        public static string ShielderShieldOff = "shielder_off";
        public static string ShielderShieldHit = "shielder_hit";
        public static string GeneratorOn = "generator_on";
        public static string GeneratorLoop = "generator_lp";
        public static string GeneratorOff = "generator_off";
        public static string ChabalLoad = "chabal_A";
        public static string ChabalCharge = "chabal_B";

        /// <summary>
        /// DestroyerAttackStart holds this same value, while BattleShipLaserLoop has a value of its
        /// own.
        /// </summary>
        public static string BattleShipLaserStart = "destroyer_on";
        public static string BattleShipLaserLoop = "laserBig";

        //UI

        public static string SettingsSoundTest = "i_btnClk";

        /// <summary>
        /// BoomerangPick repeats the value of ShieldHeal; SettingsSoundTest above it repeats
        /// UIButtonSelection's.
        /// </summary>
        public static string BoomerangPick = "p_shield";
        public static string LaserPointerLaser = "introLaser";
        public static string Mines = "pw_mine";
        public static string MinesBeep = "pw_mineBeep";
        public static string MinesLoad = "pw_mineCharge";
        public static string MissileExplose = "missile_Explose";
        public static string MotherShipAppear = "motherShip_Appear";
        public static string MotherShipLaser = "motherShip_C";
        public static string TutorialPlayerStart = "destroyerMKI_Transform";
        /// <summary>
        /// MinishieldLoad holds this same value.
        /// </summary>
        public static string TutorialPlayerStartAccel = "pw_lightFieldOn";
        public static string TutorialVirtualOn = "pw_laserOn";
        /// <summary>
        /// This holds the same value as the readonly UIWarningHideBands, but unlike that field it
        /// can be reassigned.
        /// </summary>
        public static string TutorialMusicOff = "i_warningOff";
        public static string RaygunModule = "pw_laser";
        public static string MinishieldLoad = "pw_lightFieldOn";
        public static string MinishieldHit = "pw_lightFieldStep";
        /// <summary>
        /// Turrets holds a value used by no other field here.
        /// </summary>
        public static string Turrets = "turret_A";
    }
}
