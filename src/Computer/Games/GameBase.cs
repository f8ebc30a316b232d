/*
 * Empty virtual hooks to open, start and close a game, for derived components to override.
 */
using UnityEngine;

namespace Computer.Games
{
    public class GameBase : MonoBehaviour
    {
        public virtual void CloseGame(){}
        
        public virtual void OpenGame(){}

        public virtual void StartGame(){}
    }
}
