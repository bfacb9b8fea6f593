/*
 * Runs a four-step tutorial on the first world of the tutorial universe. It pauses play at the end
 * times of the first three user-action segments and waits for a click. Setup picks the steps and
 * times, and SyncWithCurrentPlayTime opens steps one to three from the play time.
 * SyncWithEndOfWorld opens step four, and OnPointerDown closes the open step. _currentTutoStep
 * holds the open step (InvalidStep when none) and _nextTutoStep the one awaited; a new step opens
 * only while none is open.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions.Comparers;
using UnityEngine.EventSystems;

namespace FendaVex
{
    /// <summary>
    /// Game tutorial, to help users get into the game
    /// </summary>
    public class GameTutoManager: MonoBehaviour, IPointerDownHandler
    {
        /// <summary>
        /// Tolerance for steps one and two, which freeze the game. Step three, which does not
        /// freeze it, uses the wider 0.3 window.
        /// </summary>
        private const float BlockingStepComparisonError = 0.02f;
        private const float OtherStepComparisonError = 0.3f;
        
        private const int InvalidStep = -1;
        private const int FirstStep = 1;
        private const int SecondStep = 2;
        private const int ThirdStep = 3;
        private const int FourthStep = 4;

        public GameObject Content;
        public GameObject[] HandElements;
        
        private bool _isGameTutoEnabled;
        private int _currentTutoStep;
        private int _nextTutoStep;

        private float _firstStepTime;
        private float _secondStepTime;
        private float _thirdStepTime;

        public void Setup(World world, int indexOfCurrentLevel, System.Collections.Generic.List<GameSegment> gameSegments)
        {
            // Every level of the tutorial world enables it, but only level 0 starts at step one.
            // Later levels mark step three as open and wait for step four, so
            // SyncWithCurrentPlayTime does nothing there until a click.
            _isGameTutoEnabled = world.Id.Equals(GameModels.TutorialUniverse.Worlds[0].Id);

            if (indexOfCurrentLevel == 0)
            {
                _currentTutoStep = InvalidStep;
                _nextTutoStep = FirstStep;
            }
            else
            {
                _currentTutoStep = ThirdStep;
                _nextTutoStep = FourthStep;
            }

            if (_isGameTutoEnabled && indexOfCurrentLevel == 0)
            {
                GameController.Instance.BlockUserActions(true);
                Content.SetActive(true);
                ShowHand(false);
            }

            if (_isGameTutoEnabled)
            {
                // Needs at least three segments with a user action, or the list indexer throws.
                // The steps fire at these segments' end times.
                var userActionGameSegments = gameSegments.Where(segment => segment.UserAction != GameUtils.UserAction.None).ToList();
                _firstStepTime = userActionGameSegments[0].EndTime;
                _secondStepTime = userActionGameSegments[1].EndTime;
                _thirdStepTime = userActionGameSegments[2].EndTime;
            }
        }

        public void SyncWithCurrentPlayTime(float currentPlayTime)
        {
            if (!_isGameTutoEnabled)
            {
                return;
            }

            // No step opens while one is open; the click handler resets this to InvalidStep.
            if (_currentTutoStep != InvalidStep)
            {
                return;
            }
            
            if (_nextTutoStep == FirstStep &&
                FloatComparer.AreEqual(currentPlayTime, _firstStepTime, BlockingStepComparisonError))
            {
                _currentTutoStep = FirstStep;
                _nextTutoStep = SecondStep;
               ShowHand(true);
                GameController.Instance.BlockUserActions(false);
                GameController.Instance.Freeze();
            }
            else if (_nextTutoStep == SecondStep && 
                     FloatComparer.AreEqual(currentPlayTime, _secondStepTime, BlockingStepComparisonError))
            {
                _currentTutoStep = SecondStep;
                _nextTutoStep = ThirdStep;
               ShowHand(true);
                GameController.Instance.BlockUserActions(false);
                GameController.Instance.Freeze();
            }
            else if (_nextTutoStep == ThirdStep && 
                     FloatComparer.AreEqual(currentPlayTime, _thirdStepTime, OtherStepComparisonError))
            {
                _currentTutoStep = ThirdStep;
                _nextTutoStep = FourthStep;
                ShowHand(true);
                GameController.Instance.BlockUserActions(false);
            }
        }

        public bool SyncWithEndOfWorld()
        {
            // Returns true when the fourth step starts here.
            if (_nextTutoStep == FourthStep && _isGameTutoEnabled)
            {
                _currentTutoStep = FourthStep;
                _nextTutoStep = InvalidStep;
                GameController.Instance.BlockUserActions(false);
                return true;
            }

            return false;
        }

        // Click to execute the current step
        public void OnPointerDown(PointerEventData eventData)
        {
            // Only steps one and two froze the game, so only they unfreeze it.
            if(_currentTutoStep == FirstStep || _currentTutoStep == SecondStep)
            {
                GameController.Instance.UnFreeze();
            }
            
            _currentTutoStep = InvalidStep;
            // The click is also forwarded as the game's normal button press.
            GameController.Instance.OnGlobalButtonClicked();
            
            ShowHand(false);
            // After step four the tutorial turns off. While step four is awaited, the overlay
            // hides and input stays free; otherwise input is blocked again until the next step
            // opens.
            if(_nextTutoStep == InvalidStep)
            {
                _isGameTutoEnabled = false;
                Content.SetActive(false);
            }
            else if(_nextTutoStep == FourthStep)
            {
                Content.SetActive(false);
            }
            else
            {
                GameController.Instance.BlockUserActions(true);
            }
        }

        private void ShowHand(bool show)
        {
            foreach (GameObject handElement in HandElements)
            {
                handElement.SetActive(show);
            }
        }
    }    
}
