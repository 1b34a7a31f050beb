/*
 * Drives NooNoo's animation speed and its looping riding sound. Stop starts a slow-down: the speed
 * parameter is first pushed toward the speeding value, and once _stoppingTime seconds have passed
 * a break sound plays and the speed damps toward 0. When the speed drops below 0.1 the riding
 * sound is stopped and released. Separately, after WalkedToNooNoo, holding a bunny for more than 5
 * seconds plays a hint dialogue once.
 */
using Cysharp.Threading.Tasks;
using FMOD.Studio;
using FMODUnity;
using SysaNex;
using UnityEngine;

namespace STR
{
    public class NooNoo : MonoBehaviour
    {
        private       State      state;
        private       float      stoppingTime;
        private       bool       talkedToNooNoo;
        /// <summary>
        /// Seconds spent holding a bunny since talking to NooNoo. NaN marks that the hint has
        /// already played, which stops further counting.
        /// </summary>
        private       float      timeWithBunny;
        
        private      EventInstance ridingSound;

        public                Animator       _animator;
        public                HashedString   _animSpeedParameter;
        [Space]
        public                float          _speedingStateTime;
        public                float          _speedingDampTime;
        public                float          _stoppingDampTime;
        public                float          _stoppingTime;
        [Space]
        public                EventReference _nooNooSoundRef;
        public                EventReference _breakSoundRef;

        public string _nooNooSpeedSoundParam;
        
        public ExcelElement _bunnyHint;

        private void Start()
        {
            ridingSound = RuntimeManager.CreateInstance(_nooNooSoundRef);
            RuntimeManager.AttachInstanceToGameObject(ridingSound, transform);
            ridingSound.start();

            timeWithBunny = 0;
        }

        private void OnDestroy()
        {
            if (ridingSound.isValid())
            {
                ridingSound.stop(STOP_MODE.ALLOWFADEOUT);
                ridingSound.release();
            }
        }

        private void Update()
        {
            if (!float.IsNaN(timeWithBunny) && talkedToNooNoo
                                            && Player.Instance.Inventory.HasBunny()
                                            && state != State.Stopping)
            {
                timeWithBunny += GameTime.deltaTime;
                if (timeWithBunny > 5f)
                {
                    Dialogue.Play(_bunnyHint);
                    timeWithBunny = float.NaN;
                }
            }

            if (state == State.SpeedUp)
            {
                _animator.SetFloat(_animSpeedParameter, _speedingStateTime, _speedingDampTime, GameTime.deltaTime);

                // Moves from 0 to 1 over _stoppingTime seconds. For example, with _stoppingTime
                // set to 2 it gains 0.5 per second and reaches 1 after 2 seconds.
                stoppingTime += GameTime.deltaTime * (1f / _stoppingTime);
                if (stoppingTime >= 1f)
                {
                    var reeeeSound = RuntimeManager.CreateInstance(_breakSoundRef);
                    RuntimeManager.AttachInstanceToGameObject(reeeeSound, transform);
                    reeeeSound.start();
                    // Releasing right after start lets the one-shot sound play to its end and then
                    // free itself.
                    reeeeSound.release();

                    state = State.Stopping;
                }
            }
            else if (state == State.Stopping)
            {
                _animator.SetFloat(_animSpeedParameter, 0, _stoppingDampTime, GameTime.deltaTime);
            }

            var speed = _animator.GetFloat(_animSpeedParameter);
            if (speed < 0.1f)
            {
                // After the release, isValid fails, so the sound is stopped only once.
                if (ridingSound.isValid() && ridingSound.IsPlaying())
                {
                    ridingSound.stop(STOP_MODE.ALLOWFADEOUT);
                    ridingSound.release();
                }
            }
            else
            {
                // The sound parameter is half the animation speed; for example, a speed of 1.6
                // sends 0.8.
                ridingSound.setParameterByName(_nooNooSpeedSoundParam, speed * 0.5f);
            }
        }

        /// <summary>
        /// Restarting the timer means that calling Stop again starts the slow-down over.
        /// </summary>
        public void Stop()
        {
            state        = State.SpeedUp;
            stoppingTime = 0;
        }

        public void WalkedToNooNoo() => talkedToNooNoo = true;
        
        private enum State
        {
            Normal,
            SpeedUp,
            Stopping,
        }
    }
}
