/*
 * Draws a label, then a 0-to-max horizontal slider in an equal rect to its right, and returns the
 * slider value.
 */
using UnityEngine;

public class CompoundControls : MonoBehaviour {
	
	public static float LabelSlider (Rect screenRect, float sliderValue,
	                        float sliderMaxValue, string labelText) {
	     GUI.Label (screenRect, labelText);
	     screenRect.x += screenRect.width;        
	     sliderValue = GUI.HorizontalSlider (screenRect, sliderValue, 0.0f, sliderMaxValue);
	     return sliderValue;
	}
}
