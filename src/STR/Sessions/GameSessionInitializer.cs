/*
 * When the scene loads, starts a session from the assigned settings asset, or else reuses the
 * current session's settings. It then pushes those values into the game manager, the Po enemy if
 * one is found, and the object spawner.
 */
using SysaNex;
using UnityEngine;

namespace STR.Sessions
{
    public class GameSessionInitializer : MonoBehaviour
    {
        [FoldoutScriptableObject(true)]
        public GameSessionSettings m_Settings;

        private void Awake()
        {
            // For testing purposes
            if (m_Settings != null)
            {
                GameSession.Instance.StartSession(m_Settings);
            }
            else
            {
                // With no asset assigned, the settings from an earlier StartSession are used. If
                // none ran, m_Settings stays null and reading it below throws.
                m_Settings = GameSession.Instance.CurrentSettings;
            }

            if (GameManager.Instance)
            {
                GameManager.Instance.m_SpawnRange = m_Settings.FigureTimeRange;

                PoAi poAi = FindObjectOfType<PoAi>();

                if (poAi != null)
                {
                    poAi.m_MaxAgro = m_Settings.PoAgroTime;
                }
            }

            if (ObjectSpawner.Instance)
            {
                ObjectSpawner.Instance.SpawnCollectable(m_Settings.CollectAmount);
                ObjectSpawner.Instance.SpawnTraps(m_Settings.SpawnedTrapsAmount);
            }
        }
    }
}
