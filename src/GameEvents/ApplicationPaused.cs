/*
 * Event payload holding a paused flag that is set once, in the constructor.
 */
using UnityEngine;

namespace GameEvents
{
    public class ApplicationPaused : EventManager.BaseEvent
    {
        public bool paused { get; private set; }
        public ApplicationPaused(bool paused)
        {
            this.paused = paused;
        }
    }
}
