using UnityEngine;

public class Presplash : MonoBehaviour
{

    public float skipTime = 5f;

    void Awake()
    {  
        this.renderer.enabled = false;

        string platform = "presplash";

        #if UNITY_ANDROID
            platform+="-android";
        #endif

        platform += ".mp4";

        Handheld.PlayFullScreenMovie(platform, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        Invoke("LoadSplash",1);
    }
    void LoadSplash()
    {
        MiteRa.CommonTools.SceneTools.LoadingManager.SceneToLoad="Splash";
    }
}
