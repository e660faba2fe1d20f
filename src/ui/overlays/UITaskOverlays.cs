/*
 * Keeps at most one task overlay active. Show first hides the current overlay and then activates
 * the one mapped to the requested type.
 */
using UnityEngine;
using meldenex.ui.panels;

namespace meldenex.ui.overlays
{
    /**
     * Overlay Tasks container
     */
    public class UITaskOverlays : MonoBehaviour
    {
        public UIZeppelinCrate ZeppelinCrate;
        public UITutorial Tutorial;
        private GameObject current;

        public bool tutorialActive
        {
            get
            {
                // activeInHierarchy is false whenever a parent is inactive, even if the tutorial
                // object itself is active.
                return Tutorial.gameObject.activeInHierarchy;
            }
        }
        
        public void Show(TaskOverlayType type)
        {
            if(current != null)
            {
                current.SetActive(false);
                current = null;
            }

            switch(type)
            {
                // Only Tutorial is mapped, so any other type leaves every overlay hidden.
                case TaskOverlayType.Tutorial: current = Tutorial.gameObject; break;
            }

            if (current != null)
            {
                current.SetActive(true);
            }
        }
    } 

}
