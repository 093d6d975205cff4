/*
 * Collects the children of the object tagged cameraSteps and orders them by the number in their
 * names.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraStepDebugLine : MonoBehaviour {
	private List<GameObject> steps;
	private bool initialized;
	int ExtractInt(string str) {
        // Joins every digit in the string into one number, e.g. "step1a2" gives 12; a name without
        // digits gives -1.
        int numInt = -1;
        string digits = string.Empty;
        foreach (char c in str) {
            if (System.Char.IsDigit(c))
                digits += c;
        }
        if (digits.Length > 0)
            numInt = int.Parse(digits);
        return numInt;
    }

    int SortByName(GameObject a, GameObject b) {
        // Sorts ascending by the extracted number; equal numbers give 1.
        return (ExtractInt(b.name) > ExtractInt(a.name)) ? -1 : 1;
    }

    void Init() {
		GameObject stepsGameObject = GameObject.FindGameObjectWithTag("cameraSteps");
		
		steps = new List<GameObject>();
		
		for(int i = 0; i < stepsGameObject.transform.childCount; ++i) {
			steps.Add(stepsGameObject.transform.GetChild(i).gameObject);
		}
		
		steps.Sort(SortByName);
	}
}
