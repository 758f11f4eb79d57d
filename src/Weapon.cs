/*
 * Drives one gun. Awake builds a fixed ring of inactive bullets and maps the weapon type to its
 * ammo pickup, and Update advances the bullets while the game is active. Init must run before
 * shooting or reloading, since _data stays null until it does. Init pulls damage, magazine size
 * and reload time from ModalCharacter. Each shot fires the next pooled bullet, plays a two-stage
 * recoil tween, and reloads automatically once the magazine is empty. Reloading adds one round per
 * reload interval, taking each round from the character's reserve. The _isShooting and
 * _isReloading flags gate CanShoot and CanReload, and events keep the UI and sound in step.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Weapon : MonoBehaviour
{
    /// <summary>
    /// Serves two purposes: the stats snapshot from ModalCharacter, and the payload handed to each
    /// fired bullet.
    /// </summary>
    public class WeaponData
    {
        public int _maxShots;
        public int _damage;
        public float _reloadTime;
        public GameObject _highlightedObject;
        public float _critDamageScale = 1.5f;
    }

    /// <summary>
    /// Pool size. Bullets are reused round-robin, so with 30 the 31st shot calls Fire again on the
    /// first bullet, whatever its state.
    /// </summary>
    [SerializeField]
    private int _bulletPoolCap = 30;

    [SerializeField]
    private Transform _bulletSpawnLocation;

    [SerializeField]
    private Transform _gunController;

    [SerializeField]
    private GameObject _muzzleFlash;

    [SerializeField]
    private GameObject _bulletPrefab;

    [SerializeField]
    private CharacterTuning.WeaponType _weaponType;

    private Coroutine _shootCoroutine;
    private Coroutine _reloadCoroutine;
    private Globals.PickupType _ammoType;
    private HurtBox.DamageData _damageData = new HurtBox.DamageData();
    private List<Bullet> _bullets = new List<Bullet>();
    private Vector3 _startingLocalPos = Vector3.zero;

    private WeaponData _data;
    /// <summary>
    /// One instance passed to every Fire call and overwritten before each shot with the current
    /// damage and highlighted object.
    /// </summary>
    private WeaponData _bulletData = new WeaponData();
    private int _shotsRemaining;
    private int _nextAvailableBullet;
    private bool _isShooting;
    private bool _isReloading;
    private bool _gameIsRunning;

    /// <summary>
    /// Set by CancelReload. The reload loop checks it once per round, so a cancel takes effect only
    /// after the current wait ends.
    /// </summary>
    private bool _forceCancelReload;
    
    private Tween _shootTween;

	private void Awake()
	{
        _isReloading = false;

        EventManager.AddListener<GameEvents.GameStarted>(this.OnGameStarted);
        EventManager.AddListener<GameEvents.GamePaused>(this.OnGamePaused);

        // Bullets are created without a parent, so they sit at the scene root and are cleaned up
        // explicitly in OnDestroy.
        for(int i=0; i<_bulletPoolCap; i++)
        {
            GameObject newBullet = Instantiate(_bulletPrefab);
            Bullet newBulletComp = newBullet.GetComponent<Bullet>();

            newBullet.SetActive(false);
            _bullets.Add(newBulletComp);
        }

        _nextAvailableBullet = 0;
        _muzzleFlash.SetActive(false);
        _startingLocalPos = _gunController.localPosition;

		// A weapon type without a case leaves _ammoType at its default, None.
		switch(_weaponType)
        {
            case CharacterTuning.WeaponType.Pistol:
                _ammoType = Globals.PickupType.PistolAmmo;
                break;

            case CharacterTuning.WeaponType.Rifle:
                _ammoType = Globals.PickupType.RifleAmmo;
                break;

            case CharacterTuning.WeaponType.Shotgun:
                _ammoType = Globals.PickupType.ShotgunAmmo;
                break;
        }
	}
	private void OnDestroy()
	{
		EventManager.RemoveListener<GameEvents.GameStarted>(this.OnGameStarted);
        EventManager.RemoveListener<GameEvents.GamePaused>(this.OnGamePaused);

        foreach(Bullet bullet in _bullets)
        {
            if(bullet != null)
            {
                Destroy(bullet.gameObject);
            }
        }
        _bullets.Clear();
	}

	// Update is called once per frame
	void Update()
    {
        // Bullets are stepped by hand here, so they stop moving whenever the game is not active.
        if(GameplayManager.Instance.IsGameActive())
        {
            foreach(Bullet bullet in _bullets)
            {
                bullet.DoUpdate(Time.deltaTime);
            }
        }
    }
    /// <summary>
    /// Refills the magazine completely and copies the stats into the bullet payload. InitShotCount
    /// lets listeners reset their shot display to the new magazine size.
    /// </summary>
    public void Init()
    {
        _data = ModalCharacter.GetCurrentWeaponData(_weaponType);
        _shotsRemaining = _data._maxShots;

        _bulletData = new WeaponData();
        _bulletData._maxShots = _data._maxShots;
        _bulletData._reloadTime = _data._reloadTime;
        _bulletData._damage = _data._damage;

        EventManager.Raise(new GameEvents.InitShotCount(_data._maxShots));

        if(_shootTween != null)
        {
            _shootTween.Kill(false);
        }
    }
    private void OnGameStarted(GameEvents.GameStarted data, System.Object target)
    {
        _gameIsRunning = true;
    }
    private void OnGamePaused(GameEvents.GamePaused data, System.Object target)
    {
        _gameIsRunning = !data.paused;
    }

    /// <summary>
    /// Restarts the firing coroutine without checking CanShoot, so callers are expected to check it
    /// first.
    /// </summary>
    public void Shoot()
    {
        if(_shootCoroutine != null)
        {
            StopCoroutine(_shootCoroutine);
        }
        _shootCoroutine = StartCoroutine(DoShoot());
    }
    /// <summary>
    /// The guard on _forceCancelReload keeps repeated calls from raising CancelReload more than
    /// once per reload.
    /// </summary>
    public void CancelReload()
    {
        if(IsReloading() && !_forceCancelReload)
        {
            _forceCancelReload = true;
            EventManager.Raise(new GameEvents.CancelReload());
        }
    }

    public bool IsShooting()
    {
        return _isShooting;
    }
    public bool IsReloading()
    {
        return _isReloading;
    }

    /// <summary>
    /// Does nothing when the reserve for this weapon's ammo type is empty, so an empty magazine
    /// with no reserve stays empty.
    /// </summary>
    public void ForceReload()
    {
        if(ModalCharacter.GetItemCount(_ammoType) > 0)
        {
            if(_reloadCoroutine != null)
            {
                StopCoroutine(_reloadCoroutine);
            }
            _reloadCoroutine = StartCoroutine(DoReload());
        }
    }

    public int GetShotsRemaining()
    {
        return _shotsRemaining;
    }
    public bool CanReload()
    {
        return (!_isShooting && !_isReloading && _data != null && _shotsRemaining < _data._maxShots);
    }
    public bool CanShoot()
    {
        return (!_isShooting && !_isReloading && _shotsRemaining > 0);
    }

    /// <summary>
    /// Stops any reload and clears the flags, but keeps _shotsRemaining, so a partly loaded
    /// magazine keeps the rounds already loaded.
    /// </summary>
    public void Holster()
    {
        if(_shootTween != null)
        {
            _shootTween.Kill(false);
        }
        _shootTween = null;

        _isShooting = false;
        if(_reloadCoroutine != null)
        {
            StopCoroutine(_reloadCoroutine);
        }
        _isReloading = false;
        _forceCancelReload = false;
    }
    /// <summary>
    /// A reload interrupted by switching away (the weapon's object is deactivated mid-reload), or an
    /// empty magazine, resumes when the weapon is equipped again.
    /// </summary>
    public void Equip()
    {
        if(_shotsRemaining <= 0 || _isReloading)
        {
            ForceReload();
        }
    }

    /// <summary>
    /// Waits one frame before firing. UpdateShotCount receives the new count and the count before
    /// the shot.
    /// </summary>
    IEnumerator DoShoot()
    {
        if(_shootTween != null)
        {
            _shootTween.Kill(false);
        }

        yield return null;

        _isShooting = true;
        _shotsRemaining--;

        EventManager.Raise(new GameEvents.UpdateShotCount(_shotsRemaining, _shotsRemaining + 1));
        EventManager.Raise(new GameEvents.GunShotSound(transform.position));

        Bullet newBullet = _bullets[_nextAvailableBullet];

        Vector3 bulletDirection = _bulletSpawnLocation.right;
        _bulletData._damage = _data._damage;
        _bulletData._highlightedObject = GameplayManager.Instance.GetHighlightedObject();
        newBullet.Fire(_bulletSpawnLocation.position, bulletDirection, _bulletData);

        // Wraps the ring index, so with a pool of 30 the index goes from 29 back to 0.
        _nextAvailableBullet = (_nextAvailableBullet + 1) % _bulletPoolCap;

        float moveDist = 0.15f;
        float fireRate = 0.1f;

        switch(_weaponType)
        {
            case CharacterTuning.WeaponType.Pistol:
                moveDist = 0.15f;
                fireRate = 0.1f;
                break;

            case CharacterTuning.WeaponType.Rifle:
                moveDist = 0.25f;
                fireRate = 0.15f;
                break;

            case CharacterTuning.WeaponType.Shotgun:
                moveDist = 0.5f;
                fireRate = 0.45f;
                break;
        }

        // Recoil takes 10% of fireRate to kick back and 90% to return. For the shotgun that is
        // 0.045 s out and 0.405 s back. _isShooting stays true for the whole cycle, so the next
        // shot can come no sooner than fireRate after this one.
        float duration = fireRate * 0.1f;

        _shootTween = _gunController.DOLocalMove(_startingLocalPos - Vector3.right * moveDist, duration);
        _shootTween.Play();
        yield return new WaitForSeconds(duration);

        duration = fireRate * 0.9f;
        _shootTween = _gunController.DOLocalMove(_startingLocalPos, duration);
        _shootTween.Play();
        yield return new WaitForSeconds(duration);

        if(_shootTween != null)
        {
            _shootTween.Kill(false);
        }

        _shootTween = null;
        _isShooting = false;

        // Firing the last round starts a reload automatically, provided any reserve ammo remains.
        if(_shotsRemaining <= 0)
        {
            ForceReload();
        }
    }   

    /// <summary>
    /// Loads one round per _reloadTime and removes it from the reserve. It stops when the magazine
    /// is full, when a cancel is requested, or when the reserve runs out. For example, with a
    /// magazine of 10, 7 loaded and 2 in reserve, it loads 2 rounds and ends at 9. The animation
    /// event is still told 3 were missing.
    /// </summary>
    IEnumerator DoReload()
    {
        _forceCancelReload = false;
        int preShots = _shotsRemaining;

        _isReloading = true;

        int difference = _data._maxShots - _shotsRemaining;

        EventManager.Raise(new GameEvents.DoReloadAnimation(_data._reloadTime, difference, _data._maxShots));

        WaitForSeconds waitDuration = new WaitForSeconds(_data._reloadTime);

        while(_shotsRemaining < _data._maxShots && !_forceCancelReload && ModalCharacter.GetItemCount(_ammoType) > 0)
        {
            // While the game is inactive this adds one frame before the timed wait. It does not
            // hold the loop until play resumes.
            if(!GameplayManager.Instance.IsGameActive())
            {
                yield return null;
            }
            yield return waitDuration;

            _shotsRemaining++;
            ModalCharacter.IncrementItemCount(_ammoType, -1);
        }
        
        // Reports the final count against the count before the reload, in the same order as the
        // shot update.
        EventManager.Raise(new GameEvents.UpdateShotCount(_shotsRemaining, preShots));

        yield return null;
        _isReloading = false;
        _forceCancelReload = false;
    }

    public HurtBox.DamageData GetDamageData()
    {
        return _damageData;
    }
}
