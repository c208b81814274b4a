/*
 * A menu entry that shows and changes a volume level held by VolumeSystem, either the overall or
 * the music volume. The system stores values from 0 to 100, while the UI Slider uses 0 to 1, so
 * values are divided or multiplied by 100 when passing between them. While it is the parent Menu's
 * current entry, holding the vertical axis steps the volume every 0.2 seconds.
 * ChangeVolumeOnSlider sends direct slider edits back to the system.
 */
using UnityEngine;
using UnityEngine.UI;
public class VolumeSliderControl : ButtonControl
{
    public enum SliderType
    {
        All, Music
    }

    public SliderType sliderType;

    /// <summary>
    /// In volume units out of 100, so 5 moves the slider by 0.05.
    /// </summary>
    [SerializeField] float sliderChangeStep = 5;
    [SerializeField] Slider volumeSlider;

    Menu menu;
    float timer;
    void Start()
    {
        menu = GetComponentInParent<Menu>();
        if (VolumeSystem.instance != null)
        {
            if(sliderType == SliderType.All)
                volumeSlider.value = VolumeSystem.instance.GetVolumeAllValue() / 100;
            else
                volumeSlider.value = VolumeSystem.instance.GetVolumeMusicValue() / 100;
        }
    }

    void Update()
    {
        if (menu!=null && menu.ActiveButton() == this)
        {
            float axis = Input.GetAxisRaw("Vertical");
            if (axis != 0)
            {
                // The timer is 0 after release, so the first press acts at once; holding up from
                // 50 gives 55, then 60 after 0.2 seconds.
                timer -= Time.deltaTime;
                if (timer <= 0)
                {
                    if (axis > 0)
                    {
                        ChangeValue(sliderChangeStep);
                        timer = 0.2f;
                    }
                    else
                    {
                        ChangeValue(-sliderChangeStep);
                        timer = 0.2f;
                    }
                }
            }
            else
            {
                timer = 0;
            }

            if (Input.GetButtonDown("Fire1"))
            {
                OnClick();
            }
        }
    }

    public void ChangeValue(float value)
    {
        if (VolumeSystem.instance != null)
        {
            float volume = 0;
            if (sliderType == SliderType.All)
                volume = VolumeSystem.instance.GetVolumeAllValue();
            else
                volume = VolumeSystem.instance.GetVolumeMusicValue();

            volume += value;
            // Clamped to the 0–100 range, so 98 plus 5 stores 100.
            if (volume > 100) volume = 100;
            else if (volume < 0) volume = 0;

            if (sliderType == SliderType.All)
            {
                VolumeSystem.instance.SetVolumeAll(volume);
                // Reads the value back from VolumeSystem, so the slider shows what the system
                // stored.
                volumeSlider.value = VolumeSystem.instance.GetVolumeAllValue() / 100;
            }
            else
            {
                VolumeSystem.instance.SetVolumeMusic(volume);
                volumeSlider.value = VolumeSystem.instance.GetVolumeMusicValue() / 100;
            }
                
        }
    }

    public void ChangeVolumeOnSlider()
    {
        if (VolumeSystem.instance != null)
        {
            if (sliderType == SliderType.All)
                VolumeSystem.instance.SetVolumeAll(volumeSlider.value*100);
            else
                VolumeSystem.instance.SetVolumeMusic(volumeSlider.value * 100);
        }
    }

    /// <summary>
    /// Empty, so neither this Update nor the Menu's Fire1 handling fires the Button's onClick for
    /// this entry.
    /// </summary>
    public override void OnClick()
    {
    }
}
