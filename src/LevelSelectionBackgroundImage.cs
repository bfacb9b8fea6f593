/*
 * Gives the level selection background its own copy of a gradient material, sized to the
 * RectTransform's rectangle and coloured from the current universe skin; OnDestroy destroys the
 * copy.
 */
using UnityEngine;
using UnityEngine.UI;
using static FendaVex.GameModels;
using System.Diagnostics.CodeAnalysis;

public class LevelSelectionBackgroundImage : MonoBehaviour {

	public Material material;
	public Image image;

	public RectTransform rectTransform;

	private Material _materialCopy;

	static readonly int MaterialWidth = Shader.PropertyToID("_Width");
	static readonly int MaterialHeight = Shader.PropertyToID("_Height");
	static readonly int MaterialCenterColor = Shader.PropertyToID("_CenterColor");
	static readonly int MaterialBorderColor = Shader.PropertyToID("_BorderColor");

    void Start () {
        UniverseSkinManager universeSkinManager = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin();
		// Setting values on a copy leaves the assigned material asset unchanged for other users.
		image.material = _materialCopy = new Material(material);

		// Size is read once in Start; later layout changes do not reach the material.
		image.material.SetFloat(MaterialWidth, rectTransform.rect.width);
		image.material.SetFloat(MaterialHeight, rectTransform.rect.height);
		image.material.SetColor(MaterialCenterColor, universeSkinManager.levelSelectionGradientCenterColor);
		image.material.SetColor(MaterialBorderColor, universeSkinManager.levelSelectionGradientBorderColor);
    }

    void OnDestroy () {
        Destroy(_materialCopy);
    }
}
