/*
 * Callback contract receiving a message string for gameplay events.
 */
using UnityEngine;

namespace GamePlayEvents
{
    public interface IAnswerCallback
    {
        void Call(string message);
    }
}
