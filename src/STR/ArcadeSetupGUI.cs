/*
 * Builds the arcade setup menu. Start binds each horizontal selector to a field of
 * GameState.gameplay.arcade, so changing a selector writes straight into the shared arcade
 * settings. The begin button saves progress to disk and then loads the arcade scene that matches
 * the chosen time of day.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace STR
{
    public class ArcadeSetupGUI : MonoBehaviour
    {
        public HorizontalSelectorPanel _timeOfDaySelector;
        public Button                  _beginArcadeButton;
        public HorizontalSelectorPanel _custardCount;

        public HorizontalSelectorPanel _tinkyDifficulty;
        public HorizontalSelectorPanel _poDifficulty;
        public HorizontalSelectorPanel _laaLaaDifficulty;
        
        public enum ArcadeCustardCount
        {
            x2, x3, x4, x5, x6, x7, x8, x9, x10
        }

        private void Start()
        {
            // Progress is saved before the scene load starts. The load is an async task started
            // with Forget, so the listener does not wait for it to finish.
            _beginArcadeButton.onClick.AddListener(() =>
            {
                GameState.SaveCampaignProgressToDisk();
                
                switch (GameState.gameplay.arcade.timeOfDay)
                {
                    case TimeOfDay.Day : GameSceneManager.LoadScenesWithFade(GameLevel.ArcadeDay).Forget(); break;
                    case TimeOfDay.Dusk : GameSceneManager.LoadScenesWithFade(GameLevel.ArcadeDusk).Forget(); break;
                    case TimeOfDay.Night : GameSceneManager.LoadScenesWithFade(GameLevel.ArcadeNight).Forget(); break;
                }
            });
            
            // Each Bind takes a getter that returns the selected option index and a setter that
            // casts the index back to the enum. The option labels are listed in enum order, so the
            // index and the enum value line up.
            _timeOfDaySelector.Bind(() => (int)GameState.gameplay.arcade.timeOfDay, value => GameState.gameplay.arcade.timeOfDay = (TimeOfDay)value,
                                    Localization.FindElement("UI_CHAP_DAY"),
                                    Localization.FindElement("UI_CHAP_DUSK"),
                                    Localization.FindElement("UI_CHAP_NIGHT"));

            _tinkyDifficulty.Bind(() => (int)GameState.gameplay.arcade.tinkyDifficulty, value => GameState.gameplay.arcade.tinkyDifficulty = (TinkyDifficulty)value,
                                  Localization.FindElement("UI_DISABLED"),
                                  Localization.FindElement("UI_NORMAL"),
                                   Localization.FindElement("UI_HARD"),
                                   Localization.FindElement("UI_VERY_HARD"),
                                  Localization.FindElement("UI_IMPOSSIBLE"));

            _poDifficulty.Bind(() => (int)GameState.gameplay.arcade.poDifficulty, value => GameState.gameplay.arcade.poDifficulty = (PoDifficulty)value,
                               Localization.FindElement("UI_DISABLED"),
                               Localization.FindElement("UI_ENABLED"));
            
            _laaLaaDifficulty.Bind(() => (int)GameState.gameplay.arcade.laaLaaDifficulty, value => GameState.gameplay.arcade.laaLaaDifficulty = (LaaLaaDifficulty)value,
                               Localization.FindElement("UI_DISABLED"),
                               Localization.FindElement("UI_ENABLED"));
            
            // The getter maps the stored count to an index; for example, a count of 3 selects
            // index 2, which is the option labelled 3. The setter ignores the index it receives
            // and parses the selected option's value, so the labels 1 to 10 become the count
            // itself.
            _custardCount.Bind(() => GameState.gameplay.arcade.custardCount - 1, value => { GameState.gameplay.arcade.custardCount = int.Parse(_custardCount.SelectedOptionValue); }, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10);
        }
    }
}
