/*
 * Plays a hex's launch animation by setting the animator's integer parameter launch from
 * LaunchState; the object is hidden while Idle and shown in every wait or launch state.
 */
using UnityEngine;

namespace meldenex.map
{
    public class HexLaunch : MonoBehaviour
    {
        public Animator launchAnimations;
        const string launch = "launch";

        void Awake()
        {
            launchAnimations.SetInteger(launch, (int)LaunchState.Idle);
            gameObject.SetActive(false);
        }

        public void SetState(LaunchState state)
        {
            switch (state)
            {
                case LaunchState.Idle:
                    launchAnimations.SetInteger(launch, (int)state);
                    gameObject.SetActive(false);
                    break;
                case LaunchState.EarthWait:
                case LaunchState.MarsWait:
                case LaunchState.AsteroidWait:
                    gameObject.SetActive(true);
                    launchAnimations.SetInteger(launch, (int)state);
                    break;
                case LaunchState.EarthLaunch:
                case LaunchState.MarsLaunch:
                case LaunchState.AsteroidLaunch:
                    gameObject.SetActive(true);
                    launchAnimations.SetInteger(launch, (int)state);
                    break;
            }
        }

        /// <summary>
        /// Members reach the animator as ints by position, so reordering them changes the number
        /// the animator receives.
        /// </summary>
        public enum LaunchState
        {
            Idle,
            EarthWait,
            EarthLaunch,
            MarsWait,
            MarsLaunch,
            AsteroidWait,
            AsteroidLaunch
        }
    }
}
