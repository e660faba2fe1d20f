/*
 * An empty MonoBehaviour: it has no fields or methods.
 */
using UnityEngine;

namespace meldenex.ui.components
{
    public class UICardDrop : MonoBehaviour
    {
    }
}
