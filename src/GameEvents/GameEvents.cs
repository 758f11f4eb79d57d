/*
 * Event payload types passed through EventManager, each deriving from EventManager.BaseEvent. A
 * sender builds one with new and hands it to EventManager.Raise, as PauseMenu does with
 * GamePaused, and listeners read its properties. Every property has a private setter and is
 * assigned only in the constructor, so a payload's data is fixed once it is raised. Classes with
 * empty constructors carry no data and signal by their type alone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameEvents
{
    /// <summary>
    /// PauseMenu raises this with true when its menu opens and false on resume, right after setting
    /// GameplayManager's paused flag to the same value.
    /// </summary>
    public class GamePaused : EventManager.BaseEvent
    {
        public bool paused { get; private set; }
        public GamePaused(bool paused)
        {
            this.paused = paused;
        }
    }

    /// <summary>
    /// Carries a single focused flag, kept separate from the pause flags in GamePaused and
    /// ApplicationPaused.
    /// </summary>
    public class ApplicationFocused : EventManager.BaseEvent
    {
        public bool focused { get; private set; }
        public ApplicationFocused(bool focused)
        {
            this.focused = focused;
        }
    }

    public class FirstTap : EventManager.BaseEvent
    {
        public FirstTap() { }
    }

    public class MovedStep : EventManager.BaseEvent
    {
        /// <summary>
        /// The two outcomes a step can report through stepResult.
        /// </summary>
        public enum StepResult
        {
            SAFE,
            COLLIDE
        }
        public StepResult stepResult { get; private set; }
        public MovedStep(StepResult stepResult)
        {
            this.stepResult = stepResult;
        }
    }

    public class TimeExpired : EventManager.BaseEvent
    {
        public TimeExpired() { }
    }

    public class GameStarted : EventManager.BaseEvent
    {
        public GameStarted() { }
    }

    public class InitShotCount : EventManager.BaseEvent
    {
        public int maxShots { get; private set; }
        /// <summary>
        /// maxShots is stored as given, with no range check.
        /// </summary>
        public InitShotCount(int maxShots)
        {
            this.maxShots = maxShots;
        }
    }

    public class UpdateShotCount : EventManager.BaseEvent
    {
        public int prevShots { get; private set; }
        public int currentShots { get; private set; }

        /// <summary>
        /// Parameter order is current then previous, the reverse of the property declarations, so
        /// new UpdateShotCount(5, 6) reports 6 shots before and 5 now; swapping the arguments
        /// reverses the counts.
        /// </summary>
        public UpdateShotCount(int currentShots, int prevShots)
        {
            this.currentShots = currentShots;
            this.prevShots = prevShots;
        }
    }

    public class DoReloadAnimation : EventManager.BaseEvent
    {
        public float duration { get; private set; }
        public int numRounds { get; private set; }
        public int maxRounds { get; private set; }

        /// <summary>
        /// Stores the duration together with numRounds and maxRounds exactly as given; none of them
        /// is checked against the others.
        /// </summary>
        public DoReloadAnimation(float duration, int numRounds, int maxRounds)
        {
            this.duration = duration;
            this.numRounds = numRounds;
            this.maxRounds = maxRounds;
        }
    }

    public class CancelReload : EventManager.BaseEvent
    {
        public CancelReload() { }
    }

    public class EquipWeapon : EventManager.BaseEvent
    {
        public int weaponIndex { get; private set; }

        public EquipWeapon(int weaponIndex)
        {
            this.weaponIndex = weaponIndex;
        }
    }

    public class EnemyKilled : EventManager.BaseEvent
    {
        public GameObject enemy { get; private set; }
        public int points { get; private set; }
        public int coins { get; private set; }

        /// <summary>
        /// Bundles the enemy's GameObject with the points and coins for that kill, so listeners get
        /// all three from one event.
        /// </summary>
        public EnemyKilled(GameObject enemy, int points, int coins)
        {
            this.enemy = enemy;
            this.points = points;
            this.coins = coins;
        }
    }

    public class CoinsUpdated : EventManager.BaseEvent
    {
        public int totalCoins { get; private set; }

        /// <summary>
        /// Carries one value, totalCoins, and is not tied to any particular enemy, unlike
        /// EnemyKilled.coins.
        /// </summary>
        public CoinsUpdated(int totalCoins)
        {
            this.totalCoins = totalCoins;
        }
    }

    public class DynamiteUpdated : EventManager.BaseEvent
    {
        public int totalDynamite { get; private set; }

        public DynamiteUpdated(int totalDynamite)
        {
            this.totalDynamite = totalDynamite;
        }
    }

    public class EnableDynamiteToggle : EventManager.BaseEvent
    {
        public EnableDynamiteToggle() { }
    }

    public class EnemyContactsPlayer : EventManager.BaseEvent
    {
        public GameObject enemy { get; private set; }

        /// <summary>
        /// Passes the enemy's GameObject so listeners can tell which enemy made contact.
        /// </summary>
        public EnemyContactsPlayer(GameObject enemy)
        {
            this.enemy = enemy;
        }
    }

    public class PlayerKilled : EventManager.BaseEvent
    {
        public PlayerKilled() { }
    }

    public class HighlightedObject : EventManager.BaseEvent
    {
        public GameObject highlightedObject { get; private set; }

        /// <summary>
        /// The reference is stored as given, so a caller that passes null produces an event with a
        /// null highlightedObject.
        /// </summary>
        public HighlightedObject(GameObject highlightedObject)
        {
            this.highlightedObject = highlightedObject;
        }
    }

    public class GunShotSound : EventManager.BaseEvent
    {
        public Vector3 soundLocation
        {
            get; private set;
        }
        
        /// <summary>
        /// Stores the shot's Vector3 position so listeners can react to where it happened.
        /// </summary>
        public GunShotSound(Vector3 soundLocation)
        {
            this.soundLocation = soundLocation;
        }
    }

    public class UpgradePurchased : EventManager.BaseEvent
    {
        public UpgradePurchased() { }
    }
}
