/*
 * Bootstraps the game once: the first instance survives scene loads and publishes its config and
 * language assets as statics. It then sizes the tween pool, loads the player profile if needed and
 * applies the profile's language.
 */
using DG.Tweening;
using UnityEngine;

public class Game : MonoBehaviour
{
    static Game s_instance;

    [SerializeField] private GameConfigTemplate _config;
    public static GameConfigTemplate Config;
    
    [SerializeField] private LangConfigTemplate _lang;
    public static LangConfigTemplate LangConfig;

    void Awake()
    {
        // Any later copy, such as one in a reloaded scene, destroys itself, so the statics keep
        // pointing at the first instance's assets.
        if(s_instance != null)
        {
            Destroy(gameObject);
            return;
        }else
        {
            Debug.Log("Setting Up Config");
            s_instance = this;
            DontDestroyOnLoad(gameObject);

            Config = _config;
            LangConfig = _lang;
            DOTween.SetTweensCapacity(300, 300);

            if(!PlayerProfile.IsLoaded)
            {
                PlayerProfile.LoadProfile();
            }

            // This must follow the profile load, because the language code comes from the loaded
            // profile.
            LangConfig.ChangeLang(PlayerProfile.Current.Lang);
        }
    }
}
