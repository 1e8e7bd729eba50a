using System;
using Fenrirex.Steredenn;
using InControl;
using UnityEngine;

/// <summary>
/// The player's ship: input, weapons, movement, pause and control lock.
/// </summary>
public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Start weapon, never dropped as a bonus.
    /// </summary>
    public WeaponEnum startWeapon1 = WeaponEnum.None;

    /// <summary>
    /// Raised after each attack with the weapon and its shot count.
    /// </summary>
    public event Action<WeaponScript, int> OnAttack;

    /// <summary>
    /// Raised with the new locked state.
    /// </summary>
    public event Action<bool> OnControlLock;

    /// <summary>
    /// Raised with the new paused state.
    /// </summary>
    public event Action<bool> OnPause;

    /// <summary>
    /// The logical scrolling layer (spawn/cull trigger rect and per-frame scroll).
    /// </summary>
    public static LogicalScrollingScript Scrolling { get; private set; }

    public HealthScript Health { get; private set; }

    public WeaponScript CurrentWeapon { get; private set; }

    public WeaponScript Weapon1 { get; private set; }

    /// <summary>
    /// Second weapon slot, null when empty.
    /// </summary>
    public WeaponScript Weapon2 { get; private set; }

    /// <summary>
    /// The device that drives this player.
    /// </summary>
    public InputDevice InputDevice { get; set; }

    public bool ControlsLocked { get; private set; }

    public bool IsPaused { get; private set; }

    public bool IsAttacking { get; private set; }

    /// <summary>
    /// Attacking on the previous frame.
    /// </summary>
    public bool WasAttacking { get; private set; }

    /// <summary>
    /// Charged weapons release on their own at full charge.
    /// </summary>
    public bool AutoAttack { get; private set; }

    /// <summary>
    /// Stick input, -1..1 per axis.
    /// </summary>
    public Vector2 Direction { get; private set; }

    public Vector3 Movement { get; private set; }

    /// <summary>
    /// The pickable currently touched, or null.
    /// </summary>
    public PickableScript Pickable { get; private set; }

    public void LockControls(bool locked = true)
    {
        throw new NotImplementedException();
    }

    public void Pause()
    {
        throw new NotImplementedException();
    }

    public void Unpause()
    {
        throw new NotImplementedException();
    }

    public void ApplyUpgradeSpecials(UpgradeType type)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Plays the upgrade animation, then calls onEnd.
    /// </summary>
    public void UpgradePickedAnimation(Action onEnd)
    {
        throw new NotImplementedException();
    }

    public void ChangeWeaponAnimation(WeaponChassis from, WeaponChassis to)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Counterback retaliation for the given damage.
    /// </summary>
    public void Backfire(float damage)
    {
        throw new NotImplementedException();
    }

    public void ShieldBlink()
    {
        throw new NotImplementedException();
    }

    public void Rumble(float leftMotor, float rightMotor, float duration)
    {
        throw new NotImplementedException();
    }

    public void StopMovement()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Slows the ship to percent of its speed for duration seconds.
    /// </summary>
    public void ReduceSpeed(float duration, float percent, float interpolationDuration = 0f)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Blocks movement in the given directions, the rest at speedPercent.
    /// </summary>
    public void StopMovements(bool top, bool right, bool bottom, bool left, float speedPercent)
    {
        throw new NotImplementedException();
    }

    public void PrepareWarp()
    {
        throw new NotImplementedException();
    }

    public void StartWarp()
    {
        throw new NotImplementedException();
    }

    public void EndWarp(float duration)
    {
        throw new NotImplementedException();
    }
}
