/*
 * Holds inspector references to two translated text labels and a bottom background image; Start
 * and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using FendaVex;

public class PlayerImageScript : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    public TranslatedUIText topText;
    public TranslatedUIText bottomText;

    public Image backgroundBottom;
}
