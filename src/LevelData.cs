/*
 * Asset listing rooms with a flag for whether each is available on the level, plus timerTillLose.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "LevelData", fileName = "LevelData")]
public class LevelData : ScriptableObject
{
    [System.Serializable]
    public class Level
    {
        public Room room;
        [Tooltip("Is room avalable on this level?")]
        public bool activeOnLevel;
    }
    public Level[] level;

    public float timerTillLose = 10;
}
