/*
 * Picks a day or night skybox once at Start from the device's local hour.
 */
using System;
using UnityEngine;

public class SkyboxSetting : Ex.MonoBehaviourEx
{
    #region Variable

    public Material sunnyMaterial;
    public Material nightMaterial;
    public int sunnyHour = 8;
    public int nightHour = 18;

    #endregion

    #region Private

    // Use this for initialization
    private void Start()
    {
        Material selectedMaterial;
        // Day runs from sunnyHour up to but not including nightHour; with 8 and 18, hours 8 to 17
        // are day and the rest night.
        if ((this.sunnyHour <= DateTime.Now.Hour)
            && (DateTime.Now.Hour < this.nightHour))
        {
            selectedMaterial = this.sunnyMaterial;
        }
        else
        {
            selectedMaterial = this.nightMaterial;
        }
        RenderSettings.skybox = selectedMaterial;
    }

    #endregion
}
