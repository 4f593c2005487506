/*
 * Draws a drop shadow for a TextMesh by cloning its renderer and text mesh onto a new sibling
 * object placed at an offset. The clone is filled once by reflection in Awake, then Update mirrors
 * the transform and the main text settings each frame. Enabling, disabling and destroying this
 * component apply the same change to the shadow object.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

[RequireComponent(typeof(TextMesh))]
public class TextShadow : MonoBehaviour {
	
	public Vector3 offset = new Vector3(0.01f, -0.01f, 0.1f);
	public Color color = Color.black;
	private TextMesh originalTextMesh;
	private GameObject duplicatedObject;
	private TextMesh duplicatedTextMesh;
	
	void Awake() {
		duplicatedObject = new GameObject();
		// The shadow is a sibling, not a child, so it does not follow this transform on its own;
		// Update copies the local transform every frame instead.
		duplicatedObject.transform.parent = transform.parent;
		duplicatedObject.transform.localPosition = transform.localPosition + offset;
		duplicatedObject.transform.localRotation = transform.localRotation;
		duplicatedObject.transform.localScale = transform.localScale;
		CopyComponent(GetComponent<MeshRenderer>(), duplicatedObject);
		duplicatedTextMesh = CopyComponent(originalTextMesh = GetComponent<TextMesh>(), duplicatedObject);
		// Shadow alpha is the shadow colour's alpha times the text's, e.g. 1 × 0.5 gives 0.5, so
		// the shadow fades with the text.
		duplicatedTextMesh.color = new Color(color.r, color.g, color.b, color.a * originalTextMesh.color.a);
	}

	static Type componentType = typeof(Component);
	/// <summary>
	/// Static caches keyed by runtime type, shared by every instance, so each type is reflected
	/// only once.
	/// </summary>
	static Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();
	static Dictionary<Type, List<PropertyInfo>> properties = new Dictionary<Type, List<PropertyInfo>>();

	static T CopyComponent<T>(T original, GameObject destination) where T : Component {

		// The component added is of the static type T, while the values copied come from the
		// original's runtime type.
		Component copy = destination.AddComponent<T>();

		CopyComponentValues(original, copy);

		return copy as T;
	}

	static void CopyComponentValues(Component src, Component dest) {
		
		Type type = src.GetType();

		if (!fields.ContainsKey(type)) {
			// GetFields with no flags returns only public fields.
			FieldInfo[] theFieldInfos = type.GetFields();
			fields.Add(type, new List<FieldInfo>(theFieldInfos));
		}
		
		List<FieldInfo> fieldInfos = fields[type];
		
		foreach (FieldInfo fieldInfo in fieldInfos) {
            fieldInfo.SetValue(dest, fieldInfo.GetValue(src));
        }
		
		List<PropertyInfo> propertyInfos;
		
		if (!properties.ContainsKey(type)) {
			
			PropertyInfo[] theProperties = type.GetProperties();
			propertyInfos = new List<PropertyInfo>();
			
			foreach (PropertyInfo propInfo in theProperties) {
				// Only properties declared on Component or a subclass with both a getter and a
				// setter are copied, so those declared on UnityEngine.Object, such as name and
				// hideFlags, are skipped.
				if (propInfo.DeclaringType == componentType || propInfo.DeclaringType.IsSubclassOf(componentType)) {
					if (propInfo.GetSetMethod() != null && propInfo.GetGetMethod() != null)
						propertyInfos.Add(propInfo);
				}
			}
			properties.Add(type, propertyInfos);
		}
		else
		{
			propertyInfos = properties[type];
		}
		
		foreach (PropertyInfo propertyInfo in propertyInfos) {
			propertyInfo.SetValue(dest, propertyInfo.GetValue(src, null), null);	
		}
	}

	/// <summary>
	/// Re-copies these TextMesh settings each frame so changes to the original text reach the
	/// shadow; the colour rule from Awake is reapplied.
	/// </summary>
	void Update() {
		duplicatedObject.transform.localPosition = transform.localPosition + offset;
		duplicatedObject.transform.localRotation = transform.localRotation;
		duplicatedObject.transform.localScale = transform.localScale;
		duplicatedTextMesh.text = originalTextMesh.text;
		duplicatedTextMesh.offsetZ = originalTextMesh.offsetZ;
		duplicatedTextMesh.characterSize = originalTextMesh.characterSize;
		duplicatedTextMesh.lineSpacing = originalTextMesh.lineSpacing;
		duplicatedTextMesh.anchor = originalTextMesh.anchor;
		duplicatedTextMesh.alignment = originalTextMesh.alignment;
		duplicatedTextMesh.tabSize = originalTextMesh.tabSize;
		duplicatedTextMesh.fontSize = originalTextMesh.fontSize;
		duplicatedTextMesh.fontStyle = originalTextMesh.fontStyle;
		duplicatedTextMesh.richText = originalTextMesh.richText;
		duplicatedTextMesh.font = originalTextMesh.font;
		duplicatedTextMesh.color = new Color(color.r, color.g, color.b, color.a * originalTextMesh.color.a);
	}

	void OnEnable() {
		if (duplicatedObject != null) {
			duplicatedObject.SetActive(true);
		}
	}
	
	void OnDisable() {
		if (duplicatedObject != null) {
			duplicatedObject.SetActive(false);
		}
	}

	void OnDestroy() {
		// The shadow object is not a child, so it would not be destroyed with this object.
		Destroy(duplicatedObject);
	}

}
