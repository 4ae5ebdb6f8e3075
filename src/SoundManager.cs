/*
 * Controls an AudioMixer's master, music and effects volumes through exposed parameter names set
 * in the inspector. Sliders and PlayerPrefs hold linear levels while the mixer stores decibels, so
 * reads and writes convert through LinearToDecibel and DecibelToLinear. Start restores the saved
 * levels into the sliders and, if fadeInOnStart is set, silences the master so Update can ramp it
 * up. The mute methods swap a slider between silence and its remembered level.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;




public class SoundManager : MonoBehaviour
{
    public AudioMixer masterMixer;
    
    public Slider MusicSlider;
    public Slider SfxSlider;

    public bool fadeInOnStart;
    public float onStartFadeTime;
    bool isFading;
    float _elapsedTime;
    float _volDiff;
    float _tempVol;
    float _playerMusicVol;
    float _playerSfxVol;

    bool _isMuting;

    public string exposedMaster;
    public string exposedMusic;
    public string exposedSfx;
    

    public void fade (string exposedParam, float targetVolume, float fadeTime)
    {
        
        float currentVol = GetCurrentVol(exposedParam);
        
        // _volDiff is captured only on the first step, so each frame adds an equal share. Example:
        // from 0 to 1 over 2 seconds with 0.02 s frames, each step adds 0.01.
        if(_elapsedTime == 0f)
        {
           _volDiff = targetVolume - currentVol;
        }

      
        _elapsedTime += Time.deltaTime;

        // The frame that reaches fadeTime only resets the fade state; no volume is written on that
        // frame.
        if (_elapsedTime >= fadeTime)
        {
            isFading = false;
            _elapsedTime = 0f;
        }
        else
        {
            currentVol = currentVol + (_volDiff * Time.deltaTime / fadeTime);
            SetMasterVol(currentVol);
        }     
    }

    public void HandleFade () // call in Update in order to allow fadeIn
    {
       if(isFading && fadeInOnStart)
        {
            fade(exposedMaster, 1f, onStartFadeTime);
        }
    }

    public void SetMasterVol (float volume)
    {
        setVolume (exposedMaster, volume);
    }

    public void SetMusicVol()
    {
        float volume = MusicSlider.value;

        setVolume (exposedMusic, volume);
        setPlayerPrefs();
    }

    public void SetSFXVol()
    {
        float volume = SfxSlider.value;
                
        setVolume(exposedSfx, volume);
        setPlayerPrefs();
    }

    public float GetCurrentVol (string exposedParam)
    {
        float returnValue;
        masterMixer.GetFloat(exposedParam, out returnValue);
        return DecibelToLinear(returnValue);
    }


    float LinearToDecibel (float linear)
    {
        float dB;
        if (linear != 0)
        {
            // Example: 0.5 gives about -6.02 dB and 1 gives 0 dB. Zero would give negative
            // infinity, so it becomes -80 dB instead.
            dB = 20f * Mathf.Log10 (linear);
        }
        else
        {
            dB = -80.0f;
        }
        return dB;
    }

    float DecibelToLinear (float dB)
    {
        // The reverse conversion, so -80 dB maps to 0.0001 rather than zero.
        float linear = Mathf.Pow (10f, dB/ 20f);
        return linear;
    }

    public void setVolume(string exposedParam, float volume)
    {
    float check;
    var volumeReturn = masterMixer.GetFloat(exposedParam, out check);
            if (volumeReturn == true)
            {
            // Writes only when the stored value differs. If the exposed name is unknown, GetFloat
            // returns false and nothing is set.
            if (check != LinearToDecibel(volume))
            {
                masterMixer.SetFloat(exposedParam, LinearToDecibel(volume));
            }
        }
    }

    public float HandleMute(string exposedParam, float playerVol, Slider Slider)
    {
        // A channel counts as muted only when its level equals the linear value of -80 dB. Muting
        // remembers the slider level and moves the slider to that floor; unmuting restores the
        // remembered level.
        if(GetCurrentVol(exposedParam) != DecibelToLinear(-80f))
        {
            playerVol = Slider.value; //not implicating on the begining because both variables are 1s by architecture
            Slider.value = DecibelToLinear(-80f);
        }
        else
        {
            Slider.value = playerVol;
        }

      return playerVol;
    }

    public void muteMusicVol ()
    {
       _playerMusicVol = HandleMute(exposedMusic, _playerMusicVol, MusicSlider);
    }

    public void muteSfxVol()
    {
        _playerSfxVol = HandleMute (exposedSfx, _playerSfxVol, SfxSlider);
    }

    // Use this for initialization
    void Start()
    {
        _playerMusicVol = PlayerPrefs.GetFloat("playerMusicVolume", 1f);      // this gets the volume from the prefs
        _playerSfxVol = PlayerPrefs.GetFloat("playerSfxVolume", 1f);
        _elapsedTime = 0f;
                
        if (fadeInOnStart)
        {
            // Starts the master at the -80 dB floor, so the fade in Update rises from silence.
            SetMasterVol(DecibelToLinear(-80));
            isFading = true;    
        }
        MusicSlider.value = _playerMusicVol;   // this sets the sliders to prefs volume
        SfxSlider.value = _playerSfxVol;
    }

    public void setPlayerPrefs ()
    {
        // Saves linear levels read back from the mixer, in the same form Start loads into the
        // sliders.
        PlayerPrefs.SetFloat("playerMusicVolume", GetCurrentVol(exposedMusic));
        PlayerPrefs.SetFloat("playerSfxVolume", GetCurrentVol(exposedSfx));
    }


    // Update is called once per frame
    void Update()
    {
        HandleFade();
    }
}
