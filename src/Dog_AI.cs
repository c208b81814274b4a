using UnityEngine;

public class Dog_AI : EnemyNPC_AI
{
    public override void BrokenElementDetected(Destruction element)
    {
        //Dog doesn't care about that :D
    }

    public override void Update()
    {
        base.Update();
    }
}
