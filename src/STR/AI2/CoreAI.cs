/*
 * Holds the schedule state that AI subclasses share: the running schedule, the index of its
 * current action, and two flags. One flag tells the subclass loop to start an action fresh, the
 * other whether a new schedule may replace the current one.
 */
using UnityEngine;

namespace STR.AI2
{
    public class CoreAI : MonoBehaviour
    {
        protected AITags                aiTags;
        
        protected int                   actionIndex;

        protected ScheduleDescription   currentSchedule;

        protected bool                  shouldStartAction;
        
        protected bool                  isActionInterruptible;

        protected virtual void StartAction(AIAction action) { }

        protected virtual void UpdateAction(AIAction action) { }

        /// <summary>
        /// Moves to the next action, flags it to be started and reopens interruption. Once the
        /// index passes the last action the schedule is dropped. For example, with four actions,
        /// completing index 3 sets index 4 and nulls the schedule, so the subclass selects again.
        /// </summary>
        protected void CompleteAction()
        {
            if (actionIndex < currentSchedule.ActionList.Length)
                Debug.Log($"Completed action '{currentSchedule.ActionList[actionIndex]}'");
            
            actionIndex++;
            
            shouldStartAction = true;
            isActionInterruptible = true;

            if (actionIndex >= currentSchedule.ActionList.Length)
                currentSchedule = null;
        }


    }
}
