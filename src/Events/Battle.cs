/*
 * Stores a battle's end flag, description and both sides' strengths; BattleStep is empty.
 */
namespace Events
{
    public class Battle : GameEvent
    {
        public bool isEnd;
        public string battleDescription;
        public float playerStrength;
        public float enemyStrength;

        public void BattleStep()
        {
        }
    }
}
