/*
 * Routes named string events from publishers to subscribed handlers through one lazily created
 * shared instance. Subscribe and UnSubscribe add and remove handlers on its GameEvent. Publish
 * logs each event and invokes every current handler in subscription order, and Reset drops them
 * all.
 */
using UnityEngine;

namespace SpaceGame.Events
{
    #region Events manager

    // Game event manager singleton 
    public class GameEventManager
    {
        private static GameEventManager _instance;

        public static GameEventManager Instance
        {
            get
            {
                // If an instance doesn't already exist, create one.
                if (_instance == null)
                {
                    _instance = new GameEventManager();
                }

                return _instance;
            }
        }

        public delegate void GameEventHandler(string eventName, string value);
        public event GameEventHandler GameEvent;

        /*************************************************************************
        // METHODS
        *************************************************************************/
        public static void Publish(string eventName, string value)
        {
            Debug.Log("Publishing " + eventName + ", value = " + value);

            // Delegates are immutable, so this local copy is the same list that gets null-checked
            // and then invoked.
            GameEventHandler handler = Instance.GameEvent;
            if (handler != null)
            {
                handler(eventName, value);
            }
        }

        public static void Subscribe(GameEventHandler function)
        {
            Instance.GameEvent += function;
        }

        public static void UnSubscribe(GameEventHandler function)
        {
            Instance.GameEvent -= function;
        }

        public static void Reset()
        {
            // Subtracting the whole invocation list from itself leaves null, so every subscriber
            // is removed.
            Instance.GameEvent -= Instance.GameEvent;
        }
    }

    #endregion
}
