/*
 * A WindowUI whose image fill shows current over required, so 3 of 4 gives 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillUpWindowUI : WindowUI
{
    public Image slider;
    
    public void SetSliderFiller(float current,float reqired)
    {
        slider.fillAmount = current / reqired;
    }
}
