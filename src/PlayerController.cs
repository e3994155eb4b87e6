using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player character: moves and aims, runs the installed chips' abilities, spends and regains
/// stamina, takes hits and bombs, and ends the level when the run is lost.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public static System.Action<float> OnStaminaAdjustment, OnStaminaChangedRegen;
    public static System.Action<bool> OnStaminaExhausted;
    public static System.Action<Chip, PlayerAbility> OnChipAbilityInstalled;

    [Header("Collision")]
    [SerializeField] private float _collisionRadius = 0.5f;
    [SerializeField] private float _bulletCollisionRadius = 0.25f;
    [SerializeField] private bool _knockbackDirectionIsFromPatchy;

    [Header("Damage")]
    [SerializeField] private float _invincibilityOnHit = 1.5f;
    [SerializeField] private float _defeatDialogDelay = 1f;

    [Header("Aim")]
    [SerializeField] private float _joypadReticleDistance = 3f;

    private Dictionary<Chip, PlayerAbility> _abilities = new();
    private Dictionary<Chip, float> _fireTimers = new();

    private float _stamina;
    private bool _isForcedRegen;
    private float _invincibleTime;
    private Vector2 _facingDirection = Vector2.right;
    private Vector2 _aimStickDirection;

    public float CollisionRadius => _collisionRadius;
    public float BulletCollisionRadius => _bulletCollisionRadius;
    public bool KnockbackDirectionIsFromPatchy => _knockbackDirectionIsFromPatchy;

    public float StaminaPercent => _stamina / StaminaMax;
    public bool CanFire => !_isForcedRegen && !LevelManager.Current.IsGameOver;
    public Vector2 FacingDirection => _facingDirection;

    public Vector2 AimDirection
    {
        get
        {
            // With the joypad, the last way the aim stick pointed, or the facing direction before it has.
            if (PlayerCursorUI.CurrentControlMode == PlayerCursorUI.ControlMode.JoypadControl)
            {
                return _aimStickDirection != Vector2.zero ? _aimStickDirection : _facingDirection;
            }

            Vector3 mouseWorld = LevelManager.Current.GameplayCamera.ScreenToWorldPoint(Input.mousePosition);
            return ((Vector2)(mouseWorld - transform.position)).normalized;
        }
    }

    // The cursor art is screen space, so the reticle sits on the mouse itself, or with the joypad on
    // the screen point a set distance from the player along the aim.
    public Vector3 AimReticlePosition => PlayerCursorUI.CurrentControlMode == PlayerCursorUI.ControlMode.JoypadControl
        ? LevelManager.Current.GameplayCamera.WorldToScreenPoint(transform.position + (Vector3)(AimDirection * _joypadReticleDistance))
        : Input.mousePosition;

    private float StaminaMax => RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalStaminaMax);

    private void Awake()
    {
        _stamina = StaminaMax;
        RunProfile.Current.OnGameOver += Defeat;
    }

    private void Start()
    {
        RefreshAbilities();
    }

    private void OnDestroy()
    {
        RunProfile.Current.OnGameOver -= Defeat;
    }

    /// <summary>
    /// Creates the ability of every installed chip that has one and has none yet, so it is safe to
    /// call after each upgrade.
    /// </summary>
    public void RefreshAbilities()
    {
        foreach (Chip chip in RunProfile.Current.UpgradeProfile.InstalledChips)
        {
            if (chip.ChipTemplate.GameplayPrefab == null || _abilities.ContainsKey(chip))
            {
                continue;
            }

            PlayerAbility ability = Instantiate(chip.ChipTemplate.GameplayPrefab, transform);
            ability.Populate(chip, this);
            _abilities.Add(chip, ability);
            if (chip.ChipTemplate.ChipType == ChipType.SpellCard)
            {
                _fireTimers.Add(chip, 0f);
            }
            OnChipAbilityInstalled?.Invoke(chip, ability);
        }
    }

    private void Update()
    {
        if (_invincibleTime > 0f)
        {
            _invincibleTime -= Time.deltaTime;
        }

        RegenerateStamina();

        if (!TimeManager.IsPaused && !LevelManager.Current.IsGameOver)
        {
            ReadInput();
        }
    }

    // After every Update, so the abilities have counted down their own cooldowns this frame.
    private void LateUpdate()
    {
        if (CanFire)
        {
            FireSpellCards();
        }
    }

    private void ReadInput()
    {
        FrameInput keyboard = new FrameInput { X = Input.GetAxis("Horizontal"), Y = Input.GetAxis("Vertical") };
        FrameInput analogue = new FrameInput { X = Input.GetAxis("HorizontalAnalogue"), Y = Input.GetAxis("VerticalAnalogue") };
        FrameInput input = keyboard + analogue;

        if (input.X > 0f)
        {
            _facingDirection = Vector2.right;
        }
        else if (input.X < 0f)
        {
            _facingDirection = Vector2.left;
        }

        Vector2 aim = new Vector2(Input.GetAxis("HorizontalAnalogueAim"), Input.GetAxis("VerticalAnalogueAim"));
        if (aim != Vector2.zero)
        {
            _aimStickDirection = aim.normalized;
        }

        float speed = RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalMoveSpeed);
        Vector3 position = transform.position + new Vector3(input.X, input.Y, 0f) * (speed * Time.deltaTime);
        transform.position = LevelManager.Current.ConstrainPointInBoundsY(position, _collisionRadius);

        // Nothing fires during forced regeneration; each ability answers for its own cooldown.
        if (CanFire && (Input.GetButton("Fire") || Input.GetMouseButton(0)))
        {
            foreach (PlayerAbility ability in _abilities.Values)
            {
                ability.PlayerInput();
            }
        }

        if (Input.GetButtonDown("Bomb"))
        {
            RunProfile.Current.SpendBomb();
            LevelManager.Current.ClearScreen();
        }
    }

    /// <summary>
    /// Spell cards fire by themselves at their chip's FireRate.
    /// </summary>
    private void FireSpellCards()
    {
        foreach (KeyValuePair<Chip, PlayerAbility> pair in _abilities)
        {
            if (!_fireTimers.ContainsKey(pair.Key))
            {
                continue;
            }

            float timer = _fireTimers[pair.Key] - Time.deltaTime;
            if (timer <= 0f)
            {
                timer = 1f / pair.Key.GetStat(Statistic.FireRate);
                pair.Value.ActivateAbility(transform.position);
            }
            _fireTimers[pair.Key] = timer;
        }
    }

    private void RegenerateStamina()
    {
        float max = StaminaMax;
        if (_stamina >= max)
        {
            return;
        }

        _stamina = Mathf.Min(max, _stamina + RunProfile.Current.UpgradeProfile.GetGlobalStat(Statistic.GlobalStaminaRegen) * Time.deltaTime);
        OnStaminaChangedRegen?.Invoke(StaminaPercent);

        if (_isForcedRegen && _stamina >= max)
        {
            _isForcedRegen = false;
            OnStaminaExhausted?.Invoke(false);
        }
    }

    /// <summary>
    /// Spends are negative. Running dry forces a full regeneration before anything fires again.
    /// </summary>
    public void StaminaAdjust(float amount)
    {
        if (amount < 0f && PlayerPrefs.GetInt("AssistMode") == 1 && PlayerPrefs.GetInt("AssistInfiniteStamina") == 1)
        {
            return;
        }

        _stamina = Mathf.Clamp(_stamina + amount, 0f, StaminaMax);
        OnStaminaAdjustment?.Invoke(StaminaPercent);

        if (_stamina <= 0f && !_isForcedRegen)
        {
            _isForcedRegen = true;
            OnStaminaExhausted?.Invoke(true);
        }
    }

    public void TryActivateWeaponTrigger(Chip trigger, Vector3 position)
    {
        if (_abilities.TryGetValue(trigger, out PlayerAbility ability))
        {
            ability.ActivateAbility(position);
        }
    }

    public void TryTakeDamage()
    {
        if (_invincibleTime > 0f || LevelManager.Current.IsGameOver)
        {
            return;
        }

        RunProfile.Current.TakeDamage();
        SetInvincible(_invincibilityOnHit);
    }

    public void SetInvincible(float seconds)
    {
        _invincibleTime = Mathf.Max(_invincibleTime, seconds);
    }

    private void Defeat()
    {
        LevelManager.Current.EndGameAndShowDialog(false, _defeatDialogDelay);
    }
}
