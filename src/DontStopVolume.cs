/*
 * Empty marker; VolumeSystem treats audio sources on its object as music.
 */
using UnityEngine;

public class DontStopVolume : MonoBehaviour
{
    void Start()
    {
        
    }
    void Update()
    {
        
    }
}
