/*
 * Animates float material properties each frame. On the first frame, each property's current value
 * is read from the material. Later frames add speed*deltaTime, clamp the result to 0..1, wrap it
 * to the other end when looping, and write it back.
 */
using System;

using UnityEngine;
using System.Collections.Generic;

public class MaterialTester : MonoBehaviour
{
	public List<MaterialTesterProperty> properties;
	Dictionary<string, float> propertyCurrentValues;

	void Awake() {
		propertyCurrentValues = new Dictionary<string, float>();
	}
	
	void Update () {
		if (properties == null || properties.Count == 0) {
			return;
		}

		foreach (MaterialTesterProperty p in properties) {
			float value;
			if (propertyCurrentValues.ContainsKey(p.name)) {
				value = propertyCurrentValues[p.name];
				value = Mathf.Clamp01(value + (p.speed * Time.deltaTime));
				if (p.looping) {
					// Wrapping happens only when the clamp hits the end: speed 1, value 0.98 and
					// delta 0.05 clamp to 1, which becomes 0.
					if (p.speed > 0 && value == 1) {
						value = 0;
					} else if (p.speed < 0 && value == 0) {
						value = 1;
					}
				}
				renderer.material.SetFloat(p.name, value);
			} else {
				value = renderer.material.GetFloat(p.name);
			}
			propertyCurrentValues[p.name] = value;
		}
	}
}

[Serializable]
public class MaterialTesterProperty {
	public string name = "_Phase";
	public float speed = 1;
	public bool looping = true;
}
