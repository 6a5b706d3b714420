/*
 * Keeps three volumes in SettingsData and in PlayerPrefs under keys named like its fields. Awake
 * reads each saved value, falling back to 100 when none is stored, and moves it onto its slider.
 * Each Change method, given a slider's new value, writes that value to both the field and
 * PlayerPrefs, so they stay the same.
 */
using UnityEngine;
using UnityEngine.UI;

// Lautstärken von 0 bis 100
public class SettingsData
{
    public float masterVolume = 100;
    public float musicVolume = 100;
    public float soundVolume = 100;
}

// Das Einstellungs-Panel: drei Lautstärke-Regler, in den PlayerPrefs gespeichert
public class SettingsScript : MonoBehaviour
{
    public SettingsData settingsData = new SettingsData();

    [SerializeField] Slider masterSlider, musicSlider, soundSlider;

    void Awake()
    {
        settingsData.masterVolume = PlayerPrefs.GetFloat("masterVolume", 100);
        settingsData.musicVolume = PlayerPrefs.GetFloat("musicVolume", 100);
        settingsData.soundVolume = PlayerPrefs.GetFloat("soundVolume", 100);

        masterSlider.value = settingsData.masterVolume;
        musicSlider.value = settingsData.musicVolume;
        soundSlider.value = settingsData.soundVolume;
    }

    public void ChangeMasterVolume(float _value)
    {
        settingsData.masterVolume = _value;
        // PlayerPrefs.SetFloat holds the value in memory; Unity writes it to disk on quit or on
        // PlayerPrefs.Save.
        PlayerPrefs.SetFloat("masterVolume", _value);
    }

    public void ChangeMusicVolume(float _value)
    {
        settingsData.musicVolume = _value;
        PlayerPrefs.SetFloat("musicVolume", _value);
    }

    public void ChangeSoundVolume(float _value)
    {
        settingsData.soundVolume = _value;
        PlayerPrefs.SetFloat("soundVolume", _value);
    }
}
