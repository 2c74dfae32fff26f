using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Main method: Adjust volume in              <= slider. | UI.Save to Slider under SliderHandle. Triggered by -> On value changed ()
/// </summary>
public class SettingsMenu : MonoBehaviour
{
    public AudioMixer audioMixer;
    public TMP_Dropdown resolutionDropdown;

    /// <summary>
    /// List of dropdown strings.
    /// </summary>
    public List<string> DropdownResolutions = new List<string>();

    private void Start()
    {
        //tell UI slider all options contained from list of dropdown strings.
        resolutionDropdown.AddOptions(DropdownResolutions);
    }

    /// <summary>
    /// Adjust saved volume <- audio mixer. (-80 = 0.>> 0 <<0. = 20)(convert to db)
    /// </summary>
    /// <param name="volume">Saved volume.</param>
    public void SetVolume(float volume)
    {
        // The mixer value is in decibels, about −80 to 20, so the slider must give decibels, not a
        // 0–1 level.
        audioMixer.SetFloat("MasterVolume", volume);
    }

    /// <summary>
    /// Button.OnClick() showing if full screen or not. AND Adjust full screen value <- Unity screen.
    /// </summary>
    /// <param name="isFullscreen">If game is full screen or not.</param>
    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }

    /// <summary>
    /// UI.Save for dropdown. Adjust screen resolution <- resolution vector 2.
    /// </summary>
    /// <param name="whichResolution">The selected input of the dropdown menu.</param>
    public void SetResolution(int whichResolution)
    {
        // Dropdown index 0 and any value past 7 change nothing, so entry 0 can stay a header or
        // current-setting option.
        switch (whichResolution)
        {
            default:
                return;
            case 1:
                // Each choice keeps the current full-screen state.
                Screen.SetResolution(1920, 1080, Screen.fullScreen);
                break;
            case 2:
                Screen.SetResolution(1600, 900, Screen.fullScreen);
                break;
            case 3:
                Screen.SetResolution(1366, 768, Screen.fullScreen);
                break;
            case 4:
                Screen.SetResolution(1280, 720, Screen.fullScreen);
                break;
            case 5:
                Screen.SetResolution(960, 540, Screen.fullScreen);
                break;
            case 6:
                Screen.SetResolution(854, 480, Screen.fullScreen);
                break;
            case 7:
                Screen.SetResolution(640, 360, Screen.fullScreen);
                break;
        }
    }
}
