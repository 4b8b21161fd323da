/*
 * Holds four inspector-assigned UI Text references and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class HBHUDManager : MonoBehaviour
{
    public Text currentPosnText;
    public Text currentGPSText;
    public Text endPosnText;
    public Text endLabelText;
}
