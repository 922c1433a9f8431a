using System;
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static object _lock = new object();

    [NonSerialized]
    protected static bool applicationIsQuitting = false;

    [NonSerialized]
    public GameState GS;

    private static T _instance;
    
    protected Singleton() { }

    public static T Instance
    {
        get
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    
                    if (applicationIsQuitting) return null;

                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = typeof(T).ToString();
                        
                        if (Application.isPlaying)
                        {
                            DontDestroyOnLoad(singleton);
                        }

                        Debug.Log("[Singleton] An instance of " + typeof(T) + 
                            " is needed in the scene, so '" + singleton.ToString() + 
                            "' was created with DontDestroyOnLoad.");
                    } else {
                        #if UNITY_EDITOR
                        Debug.Log("[Singleton] Using instance already created: " +
                            _instance.gameObject.name);
                        #endif
                    }
                }
                
                return _instance;
            }
        }
    }

    protected virtual void Awake() {
        GameController gameController = GameController.Instance;
        gameController.onProcessGameTime += ProcessGameTime;
        
        DataController dataController = DataController.Instance;
        dataController.onGameStateChanged += GameStateChanged;
    }
    

    public virtual void ProcessGameTime(float deltaTime)
    {

    }

    protected virtual void GameStateChanged(GameState gameState)
    {
        GS = gameState;
    }

    public virtual void OnDestroy()
    {
        applicationIsQuitting = true;
    }
}
