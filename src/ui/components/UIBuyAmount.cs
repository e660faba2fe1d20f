/*
 * Lets the player pick a buy amount from a row of toggles with two sets of values. In normal mode
 * the toggles stand for 1, 10, 100, 250 and 1000. In alt mode they send the AmountsAlt values and
 * carry the labels 1, 2x, 4x, 10x and 100x. Each toggle change, mode switch or ResetUI call ends
 * in OnChange. OnChange sends the value of the selected toggle to GameControl.SetBuyAmount and
 * moves the labels to show which one is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using meldenex.control;

namespace meldenex.ui.components
{
    public class UIBuyAmount : MonoBehaviour
    {
        /// <summary>
        /// Index i of Amounts and AmountsAlt belongs to Choices[i], ChoicesLabels[i] and
        /// ChoicesSelected[i]. Choices can have at most five entries, and Mode2 writes five labels,
        /// so ChoicesLabels needs at least five.
        /// </summary>
        private static int[] Amounts = { 1, 10, 100, 250, 1000 };
        private static int[] AmountsAlt = { 1, -1, -4, -10, -100 };
        public Button ChangeMode;
        public Toggle[] Choices;
        public TextMeshProUGUI[] ChoicesLabels;
        public Image[] ChoicesSelected;

        private bool altMode;        

        void Awake()
        {
            // Listeners are added once in Awake, and the row starts in normal mode with the plain
            // labels.
            for(int i=Choices.Length-1;i>=0;i--)
            {
                Choices[i].onValueChanged.AddListener(OnChange);
            }
            ChangeMode.onClick.AddListener(OnChangeMode);
            altMode = false;
            Mode1();
        }
        
        public void ResetUI(int amount = 1)
        {
            // The sign picks the mode. An amount of 10 turns on toggle 1 in normal mode, and -4
            // turns on toggle 2 in alt mode. An amount found in neither table leaves every toggle
            // off, and then nothing is sent.
            if(amount>=0)
            {
                altMode = false;
                Mode1();
                for (int i = Choices.Length - 1; i >= 0; i--)
                {
                    // Setting isOn fires onValueChanged when the state changes. The explicit
                    // OnChange(true) after the loop still sends the value when no toggle changed.
                    Choices[i].isOn = Amounts[i] == amount;
                }                
            }
            else
            {
                altMode = true;
                Mode2();
                for (int i = Choices.Length - 1; i >= 0; i--)
                {
                    Choices[i].isOn = AmountsAlt[i] == amount;
                }
            }

            OnChange(true);
        }

        private void OnChangeMode()
        {
            // The selected toggle stays the same and only the table changes, so index 2 switches
            // from sending 100 to sending -4.
            altMode = !altMode;
            if (altMode)
            {
                Mode2();
            }
            else
            {
                Mode1();
            }
            OnChange(true);
        }

        private void Mode1()
        {
            for (int i = Choices.Length - 1; i >= 0; i--)
            {
                ChoicesLabels[i].text = Amounts[i].ToString();
            }
        }

        private void Mode2()
        {
            ChoicesLabels[0].text = "1";
            ChoicesLabels[1].text = "2x";
            ChoicesLabels[2].text = "4x";
            ChoicesLabels[3].text = "10x";
            ChoicesLabels[4].text = "100x";
        }

        public void OnChange(bool changed)
        {
            // A false call comes from a toggle turning off and is ignored. The toggle turning on
            // sends its own true call.
            if (changed)
            {
                Toggle toggle;

                for (int i = Choices.Length - 1; i >= 0 ; i--)
                {
                    toggle = Choices[i];
                    // The ChoicesSelected image is turned off on the chosen toggle and left on for
                    // the others.
                    ChoicesSelected[i].enabled = !toggle.isOn;
                    if (toggle.isOn)
                    {
                        // If more than one toggle is on, each sends its amount. Since the loop
                        // runs from the last index down, the lowest index is sent last.
                        if(altMode)
                        {
                            GameControl.game.SetBuyAmount(AmountsAlt[i]);
                        }
                        else
                        {
                            GameControl.game.SetBuyAmount(Amounts[i]);
                        }
                        
                        // The chosen label is set to a y of -4 and the others to a y of 2.
                        ChoicesLabels[i].rectTransform.anchoredPosition = new Vector2(0, -4);
                    }
                    else
                    {
                        ChoicesLabels[i].rectTransform.anchoredPosition = new Vector3(0, 2, 0);
                    }
                }
            }
        }

    }

}
